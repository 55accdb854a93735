/*
 * StartScene only hides the name board and marks the scene ready for SceneTransitionManager.
 * OnSceneReady then starts the prologue music, shows the board with OnSetName as its callback and
 * reports that the name was asked. Once the name is set, the board hides, the music stops and the
 * lobby is requested with state VISIT and fromScene E_PROLOGUE.
 */
using UnityEngine;

namespace DorteRia {
	// the first-run scene: the new player enters a name, then the lobby opens
	public class Prologue : SingletonForGameObject<Prologue> {
		public BoardUserName boardUserName;

		public void StartScene(SceneParamData param_) {
			boardUserName.gameObject.SetActive(false);
			SingletonForGameObject<SceneTransitionManager>.Instance.isSceneReady = true;
		}

		public void OnSceneReady(SceneParamData param_) {
			SingletonForGameObject<SoundManager>.Instance.bgm.Play(E_BGM.st_bgm_prologue);

			boardUserName.gameObject.SetActive(true);
			boardUserName.SetAction(OnSetName);
			SingletonForGameObject<AppEventManager>.Instance.UserNameAsked();
		}

		// BoardUserName has saved the name
		private void OnSetName() {
			boardUserName.gameObject.SetActive(false);

			SceneParamData param = new SceneParamData();
			param.state = SceneParamData.State.VISIT;
			param.fromScene = SceneType.E_PROLOGUE;
			SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_LOBBY, param, true);
			SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
		}

		public void EndScene() {
		}
	}
}
