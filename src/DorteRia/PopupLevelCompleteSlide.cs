/*
 * Runs the level-clear popup as a timed sequence. On Start it shows the message side, writes the
 * per-level coin reward, and gets actress, actor and slate Spine objects from CharacterFactory,
 * parenting each into its container. It then runs ProcessSlide. The characters rise from 600 units
 * below their layout positions while the panel drops from above, and the slate plays. The message
 * flips over to the coin display, coins are thrown, and everything slides away. Last, the callback
 * stored by Set runs once and the popup hides. DorteRiaOnDestroy gives the three objects back to
 * the factory.
 */
using System;
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupLevelCompleteSlide : AbstractPopup
    {
        /// <summary>
        /// Moved by tweens only. SlideStep1 drops it from Screen.height to y -60, and SlideStep4
        /// sends it back up to Screen.height.
        /// </summary>
        public GameObject slidePanel;
        public Text tfCoin;
        public GameObject messageContainer;
        public GameObject coinContainer;
        public GameObject actressContainer;
        public GameObject actorContainer;
        public GameObject slateContainer;

        /// <summary>
        /// Stored by Set. It is invoked at most once, after the last slide step, and then cleared.
        /// </summary>
        private Action _onClose;

        /// <summary>
        /// These are taken from CharacterFactory in SetCharacters, and each is handed back through
        /// ReleaseItem in DorteRiaOnDestroy.
        /// </summary>
        private GameObject _actressAni;
        private GameObject _actorAni;
        private GameObject _slateAni;

        /// <summary>
        /// These are captured before the containers are pushed down, so the 600-unit offset is
        /// measured from the layout position.
        /// </summary>
        private Vector3 _actressHomePos;
        private Vector3 _actorHomePos;

        void Start()
        {
            // The message side starts visible and the coin side hidden. SlideStep3 swaps them
            // halfway through its flip.
            messageContainer.SetActive(true);
            coinContainer.SetActive(false);

            // SlideStep4 reads the same spec value and divides it by 100 to get the number of
            // coins to throw.
            tfCoin.text = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.coin_reward_per_level_clear.ToString();

            // This must run before the coroutine starts, because SlideStep1 plays the slate
            // through _slateAni.
            SetCharacters();

            StartCoroutine(ProcessSlide());
        }

		protected override void OnShow()
		{
			base.OnShow();

            // The current track is stopped first so that the finale music starts cleanly.
            SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
            SingletonForGameObject<SoundManager>.Instance.bgm.Play(E_BGM.st_bgm_ingame_finale);
		}

		private void SetCharacters()
        {
            _actressHomePos = actressContainer.transform.localPosition;
            _actorHomePos = actorContainer.transform.localPosition;

            // set actress
            _actressAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter(CharacterFactory.MAIN_CHARACTER_NAME);
            _actressAni.SetActive(true);
            _actressAni.transform.SetParent(actressContainer.transform);
            _actressAni.transform.localPosition = Utils.v3Zero;
            _actressAni.transform.localScale = Utils.v3One;
            _actressAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;
            // The container is pushed 600 units down. For example, a home y of 0 becomes -600, and
            // SlideStep1 then tweens it up to -360.
            actressContainer.transform.localPosition = _actressHomePos - 600f * Utils.v3Up;

            SkeletonAnimation _actericAni = _actressAni.GetComponent<SkeletonAnimation>();
            // The skin is chosen from the focused episode. Resetting to the setup pose and
            // applying the state makes the new skin's attachments show before the looping
            // animation starts.
            string resource = Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));
            _actericAni.skeleton.SetSkin(resource);
            _actericAni.skeleton.SetSlotsToSetupPose();
            _actericAni.AnimationState.Apply(_actericAni.skeleton);

            AnimationPlayer.PlaySpine(_actericAni, "SURPRISE", true);
            
            // set actor
            _actorAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter(Utility.UseStringBuilder("Partner_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE)));
            _actorAni.SetActive(true);
            _actorAni.transform.SetParent(actorContainer.transform);
            _actorAni.transform.localPosition = Utils.v3Zero;
            _actorAni.transform.localScale = Utils.v3One;
            _actorAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;
            actorContainer.transform.localPosition = _actorHomePos - 600f * Utils.v3Up;

            SkeletonAnimation _actorAni2 = _actorAni.GetComponent<SkeletonAnimation>();
            _actorAni2.skeleton.SetSlotsToSetupPose();
            _actorAni2.AnimationState.Apply(_actorAni2.skeleton);

            AnimationPlayer.PlaySpine(_actorAni2, "POSITIVE", true);

            // set slate
            _slateAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter("POPUP_SLATE");
            _slateAni.SetActive(true);
            _slateAni.transform.SetParent(slateContainer.transform);
            _slateAni.transform.localPosition = Utils.v3Zero;
            // One above POPUP_LAYER, so the slate draws in front of both characters.
            _slateAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER + 1;
            _slateAni.transform.localScale = Utils.v3One;

            SkeletonAnimation _slate = _slateAni.GetComponent<SkeletonAnimation>();
            // The slate is posed on ACTION and then stopped through AnimationPlayer. It stays
            // still until SlideStep1 plays ACTION again.
            _slate.state.SetAnimation(0, "ACTION", false);
            _slate.skeleton.SetSlotsToSetupPose();
            _slate.AnimationState.Apply(_slate.skeleton);
            AnimationPlayer.StopSpine(_slate);
        }

        /// <summary>
        /// Each step is awaited in turn, so each step starts only after the one before has
        /// finished.
        /// </summary>
        private IEnumerator ProcessSlide()
        {
            yield return StartCoroutine(SlideStep1());
            yield return StartCoroutine(SlideStep2());
            yield return StartCoroutine(SlideStep3());
            yield return StartCoroutine(SlideStep4());

            // The null check covers a popup that was shown without Set. Clearing the field keeps
            // the callback from running a second time.
            if (_onClose != null)
            {
                _onClose();
                _onClose = null;
            }

            this.Hide();
        }

        private IEnumerator SlideStep1()
        {
            // The panel is placed a full screen height above centre before the 1-second tween
            // brings it down to -60.
            slidePanel.transform.localPosition = new Vector3(0f, Screen.height, 0f); 

            actressContainer.transform.DOLocalMoveY(-360f, 0.7f).SetEase(Ease.OutSine);
            actorContainer.transform.DOLocalMoveY(-360f, 0.7f).SetEase(Ease.OutSine);

            slidePanel.transform.DOLocalMoveY(-60f, 1f).SetEase(Ease.OutSine);

            // The 1.1-second wait outlasts the panel's 1-second drop, so the slate animates only
            // after the panel has landed. Its sound follows 0.5 seconds later.
            yield return new WaitForSeconds(1.1f);
            AnimationPlayer.PlaySpine(_slateAni.GetComponent<SkeletonAnimation>(), "ACTION", false);
            yield return YieldInstructionCache.WaitForSeconds(0.5f);
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_slate_crak);
        }

        private IEnumerator SlideStep2()
        {
            yield return null;
        }

        private IEnumerator SlideStep3()
        {            
            SingletonForGameObject<IngameScene>.Instance.UIIngame.SetRewardMode();
            // This is the first half of a card flip. At 90 degrees the message is edge-on, so
            // hiding it and showing the coins is not visible.
            messageContainer.transform.DORotate(new Vector3(0f, 90f, 0f), 0.7f);
            yield return YieldInstructionCache.WaitForSeconds(0.7f);

            messageContainer.SetActive(false);
            coinContainer.SetActive(true);

            // The coin side starts edge-on at 270 degrees and turns to face front over 0.7
            // seconds, which completes the flip.
            coinContainer.transform.localRotation = Quaternion.AngleAxis(270f, Vector3.up);
            coinContainer.transform.DORotate(new Vector3(0f, 0f, 0f), 0.7f);
            yield return YieldInstructionCache.WaitForSeconds(0.7f);            
        }

        private IEnumerator SlideStep4()
        {
            coinContainer.GetComponent<CanvasGroup>().DOFade(0f, 0.2f);

            // This uses integer division. A reward of 1000 gives 10 throws, and 250 gives 2. The
            // exit tweens are tied to the third throw, so they start only when len is at least 3.
            int len = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.coin_reward_per_level_clear/100;            
            Vector3 pos = coinContainer.transform.position;
            for (int i = 0; i < len; i++)
            {
                SingletonForGameObject<GameSceneEffectManager>.Instance.AddRewardSpinThrow(pos, 0f, 100);

                if (i == 2)
                {
                    // The panel leaves upward while the actress exits left and the actor exits
                    // right, all over 0.7 seconds.
                    slidePanel.transform.DOLocalMoveY(Screen.height, 0.7f).SetEase(Ease.InQuad);
                    actressContainer.transform.DOLocalMoveX(-1000f, 0.7f).SetEase(Ease.InSine);
                    actorContainer.transform.DOLocalMoveX(1000f, 0.7f).SetEase(Ease.InSine);

                    SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);
                }

                // There is 0.05 seconds between throws, so 10 throws take about 0.5 seconds before
                // ProcessSlide moves on to the callback.
                yield return YieldInstructionCache.WaitForSeconds(0.05f);
            }
        }

        private IEnumerator SlideStep5()
        {
            yield return YieldInstructionCache.WaitForSeconds(1.1f);
        }

        /// <summary>
        /// This must be called before the sequence ends, or ProcessSlide finds no callback to run.
        /// </summary>
        public void Set(Action onClose_)
        {
            _onClose = onClose_;
        }

        protected override void DorteRiaOnDestroy()
        {
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_actressAni);
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_actorAni);
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_slateAni);
        }
    }
}
