/*
 * On each Enter press, parses the lobby test input and clears the box; it acts only when the last
 * word parses as an integer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia {
	// the tester's input box in the lobby: "<level>" plays that level, "gid N" sets the level, "coin N" adds coins
	public class LobbyCheat : MonoBehaviour {
		public InputField inputField;
		public Button btnEnter;

		public void StartScene() {
			inputField.text = string.Empty;
			btnEnter.onClick.AddListener(OnBtnEnter);
		}

		private void OnBtnEnter() {
			string[] words = inputField.text.Trim().Split(' ');
			inputField.text = string.Empty;

			int value;
			if (!int.TryParse(words[words.Length - 1], out value)) {
				return;
			}

			BasicUserData bsUser = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
			LobbyUIManager uiManager = SingletonForGameObject<LobbyUIManager>.Instance;
			// A lone number means play: "12" starts level 12, "gid 12" sets the level, and "coin
			// 500" passes 500 to the coin update; any other first word does nothing.
			switch (words.Length == 1 ? "play" : words[0]) {
				case "play":
					SingletonForGameObject<Lobby>.Instance.GameStart2(value);
					break;
				case "gid":
					bsUser.SetGIDForDebugger(value);
					uiManager.uiBottomPlayBtn.SetValue(bsUser.gid);
					uiManager.uiBottomPlayBtn.Show(true);
					break;
				case "coin":
					bsUser.UpdateForDebugger(value, true);
					uiManager.uiTopCoinBar.SetValue(bsUser.coin);
					break;
			}
		}
	}
}
