/*
 * Shows a level-failure popup: on each show it places an animated actress and a slate in their
 * containers, slides the actress in, then scales and fades in a retry board that Awake builds
 * once. The board is wired both ways. Its item-popup callbacks hide and restore the actress and
 * slate, and Set gives it HideBoard plus the close callback. Closing runs ProcessPopupClose, which
 * picks the slate's exit by the board's isRetry flag and, when that exit finishes, calls the
 * stored close callback and hides the popup. Set must run before Hide or OnComplete, because both
 * invoke _onClose directly.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupGameFail : AbstractPopup
    {
        public GameObject slidePanel;
        public GameObject actressContainer;
        public GameObject slateContainer;

        GameRetryBoard _retryBoard;
        System.Action _onClose;

        BasicUserData _user = null;
        /// <summary>
        /// Stays false until the first OnShow, so only later shows refresh the board before
        /// revealing it.
        /// </summary>
        bool _isRecycle = false;

        GameObject _charAni = null;
        GameObject _slateAni = null;
        Spine.Unity.SkeletonAnimation _slateSk;
        /// <summary>
        /// Local position captured in Awake; the off-screen start is offset from it, and it is
        /// restored after an item popup closes.
        /// </summary>
        Vector3 _actressHomePos;

        ///////////////////////////////////////////////////////////////////////
        //
        // Lifecycle Function
        //
        ///////////////////////////////////////////////////////////////////////

        public void Awake()
        {
            // The board prefab is instantiated at the prefab's own position and parented under the
            // popup; Awake wires its callbacks before any OnShow uses _retryBoard.
            slidePanel = Object.Instantiate(
                SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.GameRetryBoard),
                SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.GameRetryBoard).transform.position, Utils.defaultRotation);
            slidePanel.transform.SetParent(gameObject.transform);

            _retryBoard = slidePanel.GetComponent<GameRetryBoard>();
            _retryBoard.OnItemPopupIn = OnItemPopupIn;
            _retryBoard.OnItemPopupOut = OnItemPopupOut;
            _actressHomePos = actressContainer.transform.localPosition;

            // Child 0's Image is the dimming backdrop; its alpha starts at zero so OnShow can fade
            // it to 0.6 and the close can fade it back.
            Color c = gameObject.transform.GetChild(0).GetComponent<Image>().color;
            c.a = 0f;
            gameObject.transform.GetChild(0).GetComponent<Image>().color = c;
        }

        protected override void OnShow()
        {
            base.OnShow();

            if (_isRecycle == true)
            {
                RefreshPopup();
            }
            else
            {
                _isRecycle = true;
            }

            // Resets the board to hidden, 60% scale and transparent, so the reveal in
            // ProcessPopupOpen starts from the same state on every show.
            slidePanel.SetActive(false);
            slidePanel.transform.localScale = 0.6f * Utils.v3One;
            slidePanel.GetComponent<CanvasGroup>().alpha = 0f;

            // Recentres the slate, which the non-retry close leaves slid out to x = 300.
            slateContainer.transform.localPosition = Utils.v3Zero;

            gameObject.transform.GetChild(0).GetComponent<Image>().DOFade(0.6f, 0.2f);

            _retryBoard.OnShow();

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_level_fail);

            SetCharacters();
            StartCoroutine(ProcessPopupOpen());
        }

        void SetActress()
        {
            // The actress is fetched from the factory on each call, because OnItemPopupOut also
            // calls this method.
            _charAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter(CharacterFactory.MAIN_CHARACTER_NAME);
            _charAni.SetActive(true);
            _charAni.transform.SetParent(actressContainer.transform);
            _charAni.transform.localPosition = Utils.v3Zero;
            _charAni.transform.localScale = Utils.v3One;
            _charAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;
            
            // Starts 600 units left of home. ProcessPopupOpen then tweens to the absolute local x
            // of -400, not to a point relative to home.
            actressContainer.transform.localPosition = _actressHomePos - 600f * Utils.v3Right;
            Spine.Unity.SkeletonAnimation sk = _charAni.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            // The skin is chosen by the focused episode number, formatted to three digits.
            string skinName = Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));
            sk.skeleton.SetSkin(skinName);
            // Resetting slots and applying the state makes the new skin visible immediately, not
            // on the next animation update.
            sk.skeleton.SetSlotsToSetupPose();
            sk.AnimationState.Apply(sk.skeleton);
            AnimationPlayer.PlaySpine(sk, "NEGATIVE", true);
        }
        void SetCharacters()
        {
            SetActress();

            _slateAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter("POPUP_SLATE");
            _slateAni.transform.SetParent(slateContainer.transform);
            _slateAni.transform.localPosition = Utils.v3Zero;
            _slateAni.gameObject.transform.localScale = Utils.v3One;
            _slateAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;

            _slateSk = _slateAni.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            _slateSk.skeleton.SetSlotsToSetupPose();
            // Setting ACTION_IN, applying it and then stopping poses the slate on the entry
            // animation until ProcessPopupOpen plays it.
            _slateSk.state.SetAnimation(0, "ACTION_IN", false);
            _slateSk.AnimationState.Apply(_slateSk.skeleton);
            AnimationPlayer.StopSpine(_slateSk);
        }

        /// <summary>
        /// Timeline: the slate entry starts at once, and one frame later the actress slides over
        /// 0.7 s. At 0.3 s the board appears, fading in over 0.4 s and growing from 0.6 to 1 over
        /// 0.7 s, so it settles at about 1.0 s.
        /// </summary>
        IEnumerator ProcessPopupOpen()
        {
            // When the entry finishes, OnInComplete switches the slate to a looping idle.
            AnimationPlayer.PlaySpine(_slateSk, "ACTION_IN", OnInComplete);

            yield return null;

            actressContainer.transform.DOLocalMoveX(-400f, 0.7f).SetEase(Ease.OutSine);

            yield return YieldInstructionCache.WaitForSeconds(0.3f);

            slidePanel.SetActive(true);
            slidePanel.transform.localScale = 0.6f * Utils.v3One;
            slidePanel.GetComponent<CanvasGroup>().alpha = 0f;

            slidePanel.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
            slidePanel.transform.DOScaleX(1f, 0.7f).SetEase(Ease.OutBack);
            slidePanel.transform.DOScaleY(1f, 0.7f).SetEase(Ease.OutBack);

            yield return YieldInstructionCache.WaitForSeconds(0.7f);
        }

        void OnInComplete()
        {
            AnimationPlayer.PlaySpine(_slateSk, "ACTION_IDLE", true);
        }

        void OnRetry()
        {
            StartCoroutine(ProcessPopupClose());
        }

        IEnumerator ProcessPopupClose()
        {
            // The board shrinks and the actress leaves to x = -1000 in 0.5 s, in parallel with the
            // slate exit chosen below.
            slidePanel.transform.DOScaleX(0.6f, 0.5f).SetEase(Ease.InBack);
            slidePanel.transform.DOScaleY(0.6f, 0.5f).SetEase(Ease.InBack);
            actressContainer.transform.DOLocalMoveX(-1000f, 0.5f).SetEase(Ease.InBack);
            
            // Both branches end in OnComplete, so the close callback runs once whichever exit
            // plays.
            if (_retryBoard.isRetry)
            {
                AnimationPlayer.PlaySpine(_slateSk, "ACTION_OUT", OnComplete);
                SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_slate_crak);
            }
            else
            {
                slateContainer.transform.DOLocalMoveX(300f, 0.5f).SetEase(Ease.InBack).OnComplete(OnComplete);
            }

            // The pop-out sound and the fades of the board and backdrop start 0.1 s after the
            // exits begin.
            yield return YieldInstructionCache.WaitForSeconds(0.1f);

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);

            slidePanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            gameObject.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.4f);

            yield return YieldInstructionCache.WaitForSeconds(0.8f);
        }

        void OnComplete()
        {
            // OnComplete calls base.Hide rather than the override, so _onClose is not invoked a
            // second time.
            _onClose();
            base.Hide();
        }

        protected override void DorteRiaOnDestroy()
        {
            // Returns the character and slate objects to the factory when the popup is destroyed.
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_charAni);
            SingletonForGameObject<CharacterFactory>.Instance.ReleaseItem(_slateAni);
        }
        /// <summary>
        /// Hides at once without the closing animation, still notifying the close callback.
        /// </summary>
        public override void Hide()
        {
            _onClose();
            base.Hide();
        }

        public void HideBoard()
        {
            StartCoroutine(ProcessPopupClose());
        }

        void RefreshPopup()
        {
            _retryBoard.RefreshPopup();
        }

        ///////////////////////////////////////////////////////////////////////
        //
        // Monobehaviour Function
        //
        ///////////////////////////////////////////////////////////////////////

        public void Start()
        {

        }

        ///////////////////////////////////////////////////////////////////////
        //
        // Custom Function
        //
        ///////////////////////////////////////////////////////////////////////
        public void Set(System.Action onClose_)
        {
            _onClose = onClose_;
            // The board receives HideBoard to trigger the animated close, plus the raw callback.
            _retryBoard.SetHide(HideBoard, onClose_);
        }

        public void OnItemPopupIn()
        {
            // While an item popup is open, the board is made invisible through its alpha and both
            // animated objects are deactivated.
            _retryBoard.GetComponent<CanvasGroup>().alpha = 0f;

            _charAni.gameObject.SetActive(false);
            _slateAni.gameObject.SetActive(false);
        }

        public void OnItemPopupOut()
        {
            _retryBoard.GetComponent<CanvasGroup>().alpha = 1f;

            _charAni.gameObject.SetActive(true);
            _slateAni.gameObject.SetActive(true);
            // SetActress places the actress 600 units left for a slide-in that does not run here,
            // so the next line puts the container back at home.
            SetActress();
            actressContainer.transform.localPosition = _actressHomePos;
        }

    }
}
