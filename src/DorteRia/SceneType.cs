/*
 * The scenes the game changes between. E_NONE is first, with value 0.
 */
namespace DorteRia {
	public enum SceneType {
		E_NONE,
		E_LOADER,
		E_PROLOGUE,
		E_LOBBY,
		E_INGAME,
		E_ROADMAP
	}
}
