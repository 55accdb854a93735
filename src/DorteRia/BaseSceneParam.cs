namespace DorteRia {
	// what a scene change hands to the next scene's StartScene/OnSceneReady
	public class BaseSceneParam {
	}
}
