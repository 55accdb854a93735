/*
 * Runs the level reward popup. Start writes GameState's current reward coins and places the
 * actress and actor 600 units off to the left and right. It then tweens them inward and plays the
 * effect's START animation. When START finishes, OnRewardComplete switches the effect to IDLE and
 * starts ProcessPopupClose. That coroutine waits 1 second, calls the callback given to Set, waits
 * 1.3 seconds and hides the popup. The three Spine objects go back to CharacterFactory on destroy.
 */
using System;
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupLevelReward : AbstractPopup
    {
        public Text tfCoinAmount;
        public GameObject rewardContainer;
        public GameObject actressContainer;
        public GameObject actorContainer;

        /// <summary>
        /// This is invoked by ProcessPopupClose. Set must have been called before the START
        /// animation finishes.
        /// </summary>
        private Action _onClose;

        private GameObject _rewardAni;
        private GameObject _actressAni;
        private GameObject _actorAni;

        private Vector3 _actressHomePos;
        private Vector3 _actorHomePos;

        public void Start()
        {
            // The amount comes from GameState's CurrentRewardCoin, not from spec data.
            tfCoinAmount.text = SingletonForGameObject<GameState>.Instance.CurrentRewardCoin.ToString();

            SetCharacters();
            StartCoroutine(ProcessPopup());
        }

        protected override void OnShow()
		{
			base.OnShow();

            SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
            // Background music is stopped, and the finale ending is played on the sfx channel.
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_bgm_ingame_finale_end);
		}

        private void SetCharacters()
        {
            _actressHomePos = actressContainer.transform.localPosition;
            _actorHomePos = actorContainer.transform.localPosition;

            // set actress
            _actressAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter(CharacterFactory.MAIN_CHARACTER_NAME);
            _actressAni.gameObject.SetActive(true);
            _actressAni.transform.SetParent(actressContainer.transform);
            _actressAni.transform.localPosition = Utils.v3Zero;
            _actressAni.gameObject.transform.localScale = Utils.v3One;
            _actressAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;
            // The actress starts 600 units left of her layout position. ProcessPopup tweens her to
            // x -460.
            actressContainer.transform.localPosition = _actressHomePos - 600f * Utils.v3Right;

            SkeletonAnimation _actericAni = _actressAni.gameObject.GetComponent<SkeletonAnimation>();
            string resource = Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));
            _actericAni.skeleton.SetSkin(resource);
            _actericAni.skeleton.SetSlotsToSetupPose();
            _actericAni.AnimationState.Apply(_actericAni.skeleton);

            AnimationPlayer.PlaySpine(_actericAni, "SURPRISE", true);

            // set actor
            _actorAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter(Utility.UseStringBuilder("Partner_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE)));
            _actorAni.gameObject.SetActive(true);
            _actorAni.transform.SetParent(actorContainer.transform);
            _actorAni.transform.localPosition = Utils.v3Zero;
            _actorAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;
            _actorAni.gameObject.transform.localScale = Utils.v3One;
            // The actor mirrors the actress: he starts 600 units to the right and is tweened to x
            // 460.
            actorContainer.transform.localPosition = _actorHomePos + 600f * Utils.v3Right;

            SkeletonAnimation _actorAni2 = _actorAni.gameObject.GetComponent<SkeletonAnimation>();
            _actorAni2.skeleton.SetSlotsToSetupPose();
            _actorAni2.AnimationState.Apply(_actorAni2.skeleton);

            AnimationPlayer.PlaySpine(_actorAni2, "POSITIVE", true);

            // set reward
            _rewardAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter("POPUP_GORGEOUS_EFF");
            _rewardAni.gameObject.SetActive(true);
            _rewardAni.transform.SetParent(rewardContainer.transform);
            _rewardAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = 11;
            _rewardAni.transform.localPosition = Utils.v3Zero;
            _rewardAni.gameObject.transform.localScale = Utils.v3One;

            SkeletonAnimation _rewardAni2 = _rewardAni.gameObject.GetComponent<SkeletonAnimation>();
            _rewardAni2.skeleton.SetSlotsToSetupPose();
            _rewardAni2.AnimationState.Apply(_rewardAni2.skeleton);

            // The completion callback drives the whole closing sequence. Nothing closes this popup
            // until START ends.
            AnimationPlayer.PlaySpine(_rewardAni2, "START", OnRewardComplete);
        }

        /// <summary>
        /// Both tweens are started and the coroutine ends after one frame. DOTween runs the
        /// movement on its own.
        /// </summary>
        private IEnumerator ProcessPopup()
        {
            actressContainer.transform.DOLocalMoveX(-460f, 0.7f).SetEase(Ease.OutSine);
            actorContainer.transform.DOLocalMoveX(460f, 0.7f).SetEase(Ease.OutSine);

            yield return null;
        }

        private IEnumerator ProcessPopupClose()
        {
            // The timeline after START ends runs as follows. After 1 second the callback fires,
            // and after another 1.3 seconds the popup hides.
            yield return YieldInstructionCache.WaitForSeconds(1f);

            _onClose();

            yield return YieldInstructionCache.WaitForSeconds(1.3f);
            this.Hide();
        }


        /// <summary>
        /// The effect settles on IDLE while the close countdown runs.
        /// </summary>
        private void OnRewardComplete()
        {
            SkeletonAnimation _rewardAni2 = _rewardAni.gameObject.GetComponent<SkeletonAnimation>();
            AnimationPlayer.PlaySpine(_rewardAni2, "IDLE");

            StartCoroutine(ProcessPopupClose());
        }

        /// <summary>
        /// Releases all three Spine objects that were taken from CharacterFactory in SetCharacters.
        /// </summary>
        protected override void DorteRiaOnDestroy()
        {
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_actressAni);
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_actorAni);
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_rewardAni);
        }

        public void Set(Action onClose_)
        {
            _onClose = onClose_;
        }
    }
}
