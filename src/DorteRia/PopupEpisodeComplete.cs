/*
 * Start wires the OK button and plays a grow-and-fade entrance. Set stores the close callback and
 * titles the popup with the user's current episodeID. A tap on OK runs a shrink-and-fade exit that
 * ends in Hide, and Hide runs the stored callback before the base popup hides.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia {
	// shown when every piece of furniture of the episode is bought; closing it goes on to the episode's end script
	public class PopupEpisodeComplete : AbstractPopup {
		public CanvasGroup slidePanel;
		public Button btnOk;
		public Text tfTitle;

		private Action _onClose;

		private void Start() {
			btnOk.onClick.AddListener(OnBtnOk);
			StartCoroutine(ProcessPopupOpen());
		}

		protected override void OnShow() {
			base.OnShow();
			SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_in);
			btnOk.interactable = true;
		}

		public void Set(Action onClose_) {
			_onClose = onClose_;
			tfTitle.text = Utility.UseStringBuilder("Episode {0} Complete!", SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.episodeID);
		}

		private IEnumerator ProcessPopupOpen() {
			slidePanel.transform.localScale = 0.6f * Utils.v3One;
			slidePanel.alpha = 0f;
			slidePanel.DOFade(1f, 0.4f);
			slidePanel.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
			yield return YieldInstructionCache.WaitForSeconds(0.5f);
		}

		private IEnumerator ProcessPopupClose() {
			slidePanel.transform.DOScale(0.6f, 0.5f).SetEase(Ease.InBack);
			yield return YieldInstructionCache.WaitForSeconds(0.1f);
			SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);
			slidePanel.DOFade(0f, 0.4f);
			yield return YieldInstructionCache.WaitForSeconds(0.4f);
			Hide();
		}

		public override void Hide() {
			if (_onClose != null) {
				// The field is cleared before the call, so a Hide reached again, from inside the
				// callback or later, does not run the callback a second time.
				Action onClose = _onClose;
				_onClose = null;
				onClose();
			}
			base.Hide();
		}

		private void OnBtnOk() {
			// Stops a second tap from starting another close run; OnShow turns the button back on.
			btnOk.interactable = false;
			SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
			StartCoroutine(ProcessPopupClose());
		}
	}
}
