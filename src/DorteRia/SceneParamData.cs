/*
 * Data passed with a scene change: a state, the scene it came from, a quit flag, level data and a
 * booster flag.
 */
namespace DorteRia {
	public class SceneParamData : BaseSceneParam {
		public enum State {
			VISIT,
			START,
			CLEAR,
			FAIL,
			OUT,
			EPI_UPGRADE,
			E_LOBBY_TRAILER,
			E_LOBBY_MAIN
		}

		public State state;
		public SceneType fromScene;
		public bool isQuit;
		public ResPacketLevelData levelData;
		public int boosterFlag;
	}
}
