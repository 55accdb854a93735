/*
 * StartScene sets a downward slide of 400 from the panel's current place, hides the panel, banner,
 * letter box and character, wires the next button and hands this board to ScriptManager. SetScript
 * fills the name and line text and swaps or reanimates the speaker; only lines after the first
 * play the tap sound. A tap moves ScriptManager on unless the board is moving or hidden.
 * FinishScript releases the speaker and clears the script state.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia {
	// the story board: the speaking character, the name banner and the line; a tap goes to the next line
	public class UIBoardScript : SlidableUIBase {
		public Button btnNext;
		public Text tfName;
		public Text tfScript;
		public GameObject goNameBanner;
		public GameObject goLetterBox;
		public GameObject goCharacterContainer;

		private ScriptInfo _currentScript;
		private GameObject _character;
		private string _characterName;

		public override void SliderAwake() {
			base.SliderAwake();

			_slideType = SlideType.DOWN;
			_gap = 400;
			_homePosition = panel.transform.localPosition;
		}

		public void StartScene() {
			SliderAwake();
			Show(false);
			goNameBanner.SetActive(false);
			goLetterBox.SetActive(false);
			goCharacterContainer.SetActive(false);

			btnNext.onClick.AddListener(OnBtnNext);
			SingletonForGameObject<ScriptManager>.Instance.Initialize(this);
		}

		/// <summary>
		/// The panel is switched off only after a slide out ends, so hiding does not cut the
		/// animation short.
		/// </summary>
		public override void OnSlideComplete() {
			isMoving = false;
			if (!isVisible) {
				Show(false);
			}
		}

		public void PrepareFirstScript(ScriptInfo script_) {
			SetScript(script_, true);
		}

		public void SetScript(ScriptInfo script_, bool isFirst_) {
			_currentScript = script_;
			tfName.text = script_.name;
			tfScript.text = script_.script;
			SetCharacter(script_);

			if (!isFirst_) {
				SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
			}
		}

		public void SetNameBanner() {
			goNameBanner.SetActive(true);
			tfName.text = _currentScript.name;
		}

		public void SetLetterBox(bool isShow_, float delay_) {
			// Each call fires after its own delay. With overlapping calls, the one that fires last
			// decides the result, not the one made last.
			DOVirtual.DelayedCall(delay_, () => goLetterBox.SetActive(isShow_));
		}

		public void SetCharacterDelay(bool isShow_, float delay_ = 0f) {
			DOVirtual.DelayedCall(delay_, () => goCharacterContainer.SetActive(isShow_));
		}

		public void FinishScript() {
			goNameBanner.SetActive(false);
			tfName.text = string.Empty;
			tfScript.text = string.Empty;

			SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_character);
			_character = null;
			// Clearing the name makes the next SetCharacter fetch a speaker again, even the one
			// just released.
			_characterName = null;
			_currentScript = null;
		}

		private void SetCharacter(ScriptInfo script_) {
			// A character is fetched only when resource_name changes. Consecutive lines by one
			// speaker keep the same object and only replay its action.
			if (_characterName != script_.resource_name) {
				SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_character);

				_characterName = script_.resource_name;
				_character = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter(_characterName);
				_character.SetActive(true);
				_character.transform.SetParent(goCharacterContainer.transform);
				_character.transform.localPosition = Utils.v3Zero;
				_character.transform.localScale = Utils.v3One;

				if (_characterName == CharacterFactory.MAIN_CHARACTER_NAME) {
					SkeletonAnimation actress = _character.GetComponent<SkeletonAnimation>();
					actress.skeleton.SetSkin(Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE)));
					// Resetting the slots to setup pose after SetSkin, then applying the animation
					// state, makes the episode's skin show at once.
					actress.skeleton.SetSlotsToSetupPose();
					actress.AnimationState.Apply(actress.skeleton);
				}
			}

			AnimationPlayer.PlaySpine(_character.GetComponent<SkeletonAnimation>(), script_.action, true);
		}

		private void OnBtnNext() {
			if (isMoving || !isVisible) {
				return;
			}

			SingletonForGameObject<ScriptManager>.Instance.PlayNextStep();
		}
	}
}
