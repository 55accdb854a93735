/*
 * The OK button is wired once, in Awake. SetAction clears the field and sets the callback. A press
 * stores the trimmed name in the user data, passes it to NetworkManager and then AppEventManager,
 * and finally runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
	// The player-name entry board: saves the typed name, then calls the action.
	public class BoardUserName : MonoBehaviour
	{
		public InputField inputName;
		public Button btnOk;

		private Action _onSave;

		private void Awake()
		{
			btnOk.onClick.AddListener(OnBtnOk);
		}

		public void SetAction(Action onSave_)
		{
			_onSave = onSave_;
			inputName.text = string.Empty;
		}

		private void OnBtnOk()
		{
			string name = inputName.text.Trim();
			// Blank or whitespace-only names are ignored, and the callback does not run.
			if (name.Length == 0)
			{
				return;
			}

			SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.UpdateUserName(name);
			Singleton<NetworkManager>.Instance.NickName(name);
			SingletonForGameObject<AppEventManager>.Instance.UserNameInput(name);

			if (_onSave != null)
			{
				_onSave();
			}
		}
	}
}
