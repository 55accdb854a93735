/*
 * Runs the real-money jewel shop. DorteRiaAwake builds the product slots once from the spec data's
 * product list and keeps the popup for reuse. Show makes sure the in-app purchaser is initialized,
 * and OnShow puts the panel, jewel bar, character and slots in their off-screen or hidden states
 * before ProcessPopupOpen slides and pops them in, one after another. A slot press turns its
 * product id into a store product code and starts a purchase. Completing a purchase updates the
 * jewel bar and plays the same close animation as the close button, after which OnHide brings back
 * the lobby slideshow and runs the close callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

namespace DorteRia
{
    public class PopupJewelShop : AbstractPopup
    {
        public Button btnClose;
        public Text textMyCoin;
        public Text[] arrTextCoin;
        public Text[] arrTextSale;
        public Text[] arrTextPrice;
        public Button[] arrButtonPurchase;
        public GameObject[] arrProductSlot;
        public GameObject slidePanel;
        public GameObject goCharContainer;
        public UITopJewelBar uiTopJewelBar;

        /// <summary>
        /// False until the first OnShow; every later show takes the RefreshPopup branch.
        /// </summary>
        bool _isRecycle;

        GameObject _charAni;
        /// <summary>
        /// Home positions are captured once in DorteRiaAwake; the open and close tweens move the
        /// character and jewel bar relative to them.
        /// </summary>
        Vector3 _actressHomePos;
        /// <summary>
        /// Holds one CanvasGroup per product slot, in the same order as arrProductSlot, for the
        /// per-slot fades.
        /// </summary>
        System.Collections.Generic.List<CanvasGroup> _listCanvasGroup;
        Vector3 _jewelHomePos;

        E_JEWEL_FOR_WHAT _forWhat;
        System.Action _onClose;
        JewelShopSpec _currentShopSpec;

        protected override void DorteRiaAwake()
        {
            base.DorteRiaAwake();
            destroyAfterUse = false;
            // These are read before any tween has moved the objects, so they hold the scene layout
            // positions.
            _actressHomePos = goCharContainer.transform.localPosition;
            _jewelHomePos = uiTopJewelBar.panel.transform.localPosition;
            _listCanvasGroup = new System.Collections.Generic.List<CanvasGroup>();
            for (int i = 0, count = arrProductSlot.Length; i < count; ++i)
            {
                _listCanvasGroup.Add(arrProductSlot[i].GetComponent<CanvasGroup>());
            }

            btnClose.onClick.AddListener(OnBtnClose);

            // 구매 정보.
            System.Collections.Generic.List<int> list = SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.productList;

            // Fills only as many slots as both lists allow: 8 products and 6 slots give 6, while 4
            // products and 6 slots give 4; extra slots keep their scene text and get no click
            // listener.
            int length = list.Count > arrTextCoin.Length ? arrTextCoin.Length : list.Count;

            for (int i = 0; i < length; ++i)
            {
                JewelShopSpec shopSpec = SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.GetProductSpecByID(list[i]);
                // Adds group separators, so 12500 shows as 12,500 in an English culture.
                arrTextCoin[i].text = string.Format("{0:#,##0}", shopSpec.jewel_amount);

                // The price is shown as the spec's value after a fixed $ prefix.
                arrTextPrice[i].text = string.Format("${0}", shopSpec.price);

                // A per-iteration local lets each lambda keep its own id; the button passes the
                // spec id, not the slot index, to OnClickPurchase.
                int capturedIndex = shopSpec.id;
                arrButtonPurchase[i].onClick.AddListener(() => { this.OnClickPurchase(capturedIndex); });
            }
        }

        public override void Show()
        {
            base.Show();
            // The purchaser is initialized only while the static flag is false; OnCompletePurchase
            // is also registered there as the purchase callback.
            if (InAppPurchaser.HAS_INITIALIZED == true)
            {
                OnInitialize();
            }
            else
            {
                SingletonForGameObject<InAppPurchaser>.Instance.Initialize(this.OnInitialize, this.OnCompletePurchase);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (_isRecycle == true)
            {
                this.RefreshPopup();
            }
            else
            {
                _isRecycle = true;
            }

            uiTopJewelBar.SetValue(SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.credit, true);
            // The close button stays hidden until the open sequence finishes, so the popup can't
            // be closed part-way through its animation.
            btnClose.gameObject.SetActive(false);

            slidePanel.SetActive(false);
            // The panel starts 720 units below and the jewel bar 100 units above their home
            // positions; ProcessPopupOpen moves them back.
            slidePanel.transform.localPosition = -720f * Utils.v3Up;

            uiTopJewelBar.panel.transform.localPosition = _jewelHomePos + 100 * Utils.v3Up;

            for (int i = 0, count = arrProductSlot.Length; i < count; ++i)
            {
                var go = arrProductSlot[i];
                // Each slot is reset to hidden, 60% scale and alpha 0, so the staggered pop-in
                // replays on every show.
                go.SetActive(false);
                go.transform.localScale = 0.6f * Utils.v3One;
                _listCanvasGroup[i].alpha = 0;
            }

            SetCharacters();
            StartCoroutine(ProcessPopupOpen());
        }

        void OnInitialize()
        {
            // Set here as well, so initialization that started from Show also marks the purchaser
            // as ready for later shows.
            InAppPurchaser.HAS_INITIALIZED = true;
            SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);
            LobbyUIManager.Instance.ShowSlideShow(false);
        }

        void RefreshPopup()
        {
        }

        void SetCharacters()
        {
            // The main character from the factory is reparented under goCharContainer and zeroed,
            // then placed 600 units left of home so that it slides in.
            _charAni = CharacterFactory.Instance.GetCharacter(CharacterFactory.MAIN_CHARACTER_NAME);

            _charAni.transform.SetParent(goCharContainer.transform);
            _charAni.transform.localPosition = Utils.v3Zero;
            _charAni.transform.localScale = Utils.v3One;

            // 레이어 조정
            _charAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;

            goCharContainer.transform.localPosition = _actressHomePos - 600 * Utils.v3Right;

            SkeletonAnimation skelAni = _charAni.GetComponent<SkeletonAnimation>();
            // The skin name is built from the focused episode, formatted with
            // Utils.GetIntFormatToThreeDigitString.
            string attachmentName = Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));

            skelAni.skeleton.SetSkin(attachmentName);
            // After SetSkin, resetting the slots to the setup pose and applying the animation
            // state shows the new skin's attachments at once.
            skelAni.skeleton.SetSlotsToSetupPose();
            skelAni.AnimationState.Apply(skelAni.skeleton);

            AnimationPlayer.PlaySpine(skelAni, "IDLE", true);

            _charAni.SetActive(true);
        }

        System.Collections.IEnumerator ProcessPopupOpen()
        {
            slidePanel.SetActive(true);
            // Timing: the panel rises for 0.7s; then the jewel bar (0.4s) and character (0.6s)
            // move together; slots pop in 0.15s apart; the close button appears 0.2s after the
            // last slot. With 6 slots, that is about 0.7 + 0.9 + 0.2 = 1.8s.
            slidePanel.transform.DOLocalMoveY(0f, 0.7f).SetEase(Ease.OutSine);

            yield return YieldInstructionCache.WaitForSeconds(0.7f);

            uiTopJewelBar.panel.transform.DOLocalMoveY(_jewelHomePos.y, 0.4f).SetEase(Ease.OutSine);
            goCharContainer.transform.DOLocalMoveX(_actressHomePos.x, 0.6f).SetEase(Ease.OutSine);

            int len = arrProductSlot.Length;
            for (int i = 0; i < len; ++i)
            {
                var slot = arrProductSlot[i];
                slot.SetActive(true);
                slot.transform.DOScale(Utils.v3One, 0.5f).SetEase(Ease.OutBack);
                _listCanvasGroup[i].DOFade(1f, 0.3f);
                yield return YieldInstructionCache.WaitForSeconds(0.15f);
            }

            yield return YieldInstructionCache.WaitForSeconds(0.2f);
            btnClose.gameObject.SetActive(true);
        }

        void OnBtnClose()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            // The coroutine is started by name, so this string must match ProcessPopupClose.
            this.StartCoroutine("ProcessPopupClose");
        }

        protected override void OnHide()
        {
            // Reverses the ShowSlideShow(false) call made in OnInitialize.
            LobbyUIManager.Instance.ShowSlideShow(true);
            base.OnHide();

            if (_onClose != null)
            {
                _onClose();
                _onClose = null;
            }
        }

        /// <summary>
        /// nIndex_ is the spec id from the slot listener. Ids 1–6 each map to one store product
        /// code; any other id leaves productCode empty, and that value still goes to Purchase.
        /// </summary>
        void OnClickPurchase(int nIndex_)
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            string productCode = string.Empty;

            switch (nIndex_)
            {
                case 1:
                    productCode = "st_price_tier_003";
                    break;
                case 2:
                    productCode = "st_price_tier_007";
                    break;
                case 3:
                    productCode = "st_price_tier_015";
                    break;
                case 4:
                    productCode = "st_price_tier_030";
                    break;
                case 5:
                    productCode = "st_price_tier_060";
                    break;
                case 6:
                    productCode = "st_price_tier_080";
                    break;
            }

            SingletonForGameObject<InAppPurchaser>.Instance.Purchase(productCode, OnCompletePurchase);
            // Keeps the spec of the most recently requested product.
            _currentShopSpec = SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.GetProductSpecByID(nIndex_);
        }

        void OnCompletePurchase(string strProductID_)
        {
            // Reads credit again once the purchase completes, then closes the same way the close
            // button does.
            uiTopJewelBar.SetValue(SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.credit, true);
            this.StartCoroutine("ProcessPopupClose");
        }

        System.Collections.IEnumerator ProcessPopupClose()
        {
            // Hiding the close button first keeps it from starting this coroutine a second time.
            btnClose.gameObject.SetActive(false);
            slidePanel.SetActive(true);
            // Reverses the open: the panel drops 720 units and the character returns 600 units
            // left, and after 0.3s the jewel bar rises 100; Hide runs at about 0.7s.
            slidePanel.transform.DOLocalMoveY(-720f, 0.7f).SetEase(Ease.InSine);
            goCharContainer.transform.DOLocalMoveX(_actressHomePos.x - 600, 0.6f).SetEase(Ease.OutSine);

            yield return YieldInstructionCache.WaitForSeconds(0.3f);

            uiTopJewelBar.panel.transform.DOLocalMoveY(_jewelHomePos.y + 100, 0.4f).SetEase(Ease.OutSine);

            yield return YieldInstructionCache.WaitForSeconds(0.4f);

            Hide();
        }

        /// <summary>
        /// In PopupItemShop this is chained straight after Show; onClose runs from OnHide once the
        /// shop closes.
        /// </summary>
        public void Set(E_JEWEL_FOR_WHAT forWhat_, System.Action onClose_)
        {
            _forWhat = forWhat_;
            _onClose = onClose_;
        }
    }
}
