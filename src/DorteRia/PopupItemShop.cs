/*
 * Shows a purchase popup for one item that is paid for in jewels. Set records the item idx and
 * close callback, turns on the matching icon in goList and prints the jewel price, while Start
 * wires the buttons and plays a scale-and-fade open animation. If the player has enough jewels,
 * buying deducts them, records the item, updates the lobby, sends the purchase to the network and
 * analytics, and then closes the popup. If jewels fall short, the buy button shakes and, half a
 * second later, the jewel shop opens once its data is ready. Closing animates out, and then Hide
 * runs the close callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using System.Collections;


namespace DorteRia
{
    /// <summary>
    /// Set must run before Buy is pressed, because _targetSpec is only filled there.
    /// </summary>
    public class PopupItemShop : AbstractPopup
    {
        public GameObject slidePanel;
        /// <summary>
        /// One icon object per purchasable item; GetItemIndex chooses the single entry left active.
        /// </summary>
        public GameObject[] goList;
        public Button btnBuy;
        public Button btnClose;
        public Text tfPrice;
        /// <summary>
        /// Close callback from Set; Hide calls it at most once, then clears it.
        /// </summary>
        private System.Action _onClose;
        int _targetIdx;
        ItemUserDataSpec _targetSpec;

        private GameObject _bgBlocker;
        /// <summary>
        /// Shake strength for the buy button when jewels are short: 30 units along x only.
        /// </summary>
        private Vector3 _shakePos = 30 * Utils.v3Right;



		public void Start()
		{
            this.btnBuy.onClick.AddListener(this.OnBtnBuy);
            this.btnClose.onClick.AddListener(this.OnBtnClose);
            // The panel starts hidden, at 60% scale and alpha 0, so the open coroutine grows and
            // fades it in from that state.
            this.slidePanel.SetActive(false);
            this.slidePanel.transform.localScale = 0.6f * Utils.v3One;
            this.slidePanel.GetComponent<CanvasGroup>().alpha = 0f;
            StartCoroutine(this.ProcessPopupOpen());
        }


        protected override void OnShow()
        {
            base.OnShow();
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_in);
            // Both buttons are re-enabled here because closing and a successful buy leave them
            // disabled.
            this.btnClose.interactable = true;
        this.btnBuy.interactable = true;
        }

        private void SetItemType()
        {
            // The spec supplies both the price shown below and the item_idx that OnBtnBuy sends
            // on.
            _targetSpec = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(_targetIdx);

            int i = 0;
            int count = goList.Length;
            // For an idx GetItemIndex doesn't know, index is -1, so no i matches and every goList
            // entry is hidden.
            var index = GetItemIndex();
            for(i=0; i<count; i++)
            {
                if(i == index)
                {
                    goList[i].SetActive(true);
                } else
                {
                    goList[i].SetActive(false);
                }
            }

            tfPrice.text = _targetSpec.GetJewelPrice().ToString();
        }


        System.Collections.IEnumerator ProcessPopupOpen()
        {
            this.slidePanel.SetActive(true);
            this.slidePanel.transform.localScale = 0.6f * Utils.v3One;
            this.slidePanel.GetComponent<CanvasGroup>().alpha = 0f;
            // The fade takes 0.4s and the OutBack scale takes 0.5s with overshoot; the 0.5s wait
            // covers both.
            this.slidePanel.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
            this.slidePanel.transform.DOScaleX(1f, 0.5f).SetEase(Ease.OutBack);
            this.slidePanel.transform.DOScaleY(1f, 0.5f).SetEase(Ease.OutBack);
            yield return YieldInstructionCache.WaitForSeconds(0.5f);

            yield break;
        }

        IEnumerator ProcessPopupClose()
        {
            this.slidePanel.transform.DOScaleX(0.6f, 0.5f).SetEase(Ease.InBack);
            this.slidePanel.transform.DOScaleY(0.6f, 0.5f).SetEase(Ease.InBack);
            // The pop-out sound and the fades start 0.1s into the 0.5s shrink, so Hide runs at
            // about 0.5s, just as the shrink ends.
            yield return YieldInstructionCache.WaitForSeconds(0.1f);
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);
            slidePanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            // This expects the first child of the popup to carry an Image, which fades along with
            // the panel.
            gameObject.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.4f);
            yield return YieldInstructionCache.WaitForSeconds(0.4f);

            Hide();
            yield break;
        }
        public override void Hide()
        {
            if (_onClose != null)
            {
                _onClose();
                // Cleared after the call so that a second Hide doesn't run the callback again.
                _onClose = null;
            }
            base.Hide();
        }
        public void OnBtnBuy()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            // Credit is read before ConsumeJewel, so JewelSpent receives the balance as it was
            // before the purchase.
            int beforeCost = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.credit;
            if (SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.CheckJewelBuyable(_targetSpec.GetJewelPrice()) == true)
            {
                // Local state changes first (jewels, owned item, lobby display), and the server
                // call follows without waiting for a reply here.
                SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.ConsumeJewel(_targetSpec.GetJewelPrice());

                SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.OnBuyItemSet(_targetSpec.item_idx);
                SingletonForGameObject<LobbyUIManager>.Instance.OnConsumeJewel();

                Singleton<NetworkManager>.Instance.ShopHardCurrencyItem(_targetSpec.item_idx);

                // Only items in the ITEM group report IngameItemEarned, with a fixed quantity of
                // 3; JewelSpent is reported for every successful buy.
                bool isItemPurchase = (ItemDefinition.GetGroupIDByItemIDX(_targetSpec.item_idx) == ItemDefinition.E_ITEM_GROUP.ITEM);

                if (isItemPurchase)
                {
                    SingletonForGameObject<AppEventManager>.Instance.IngameItemEarned(_targetSpec.item_idx, 3, "Purchased with Jewels");
                }

                SingletonForGameObject<AppEventManager>.Instance.JewelSpent(_targetSpec.item_idx, _targetSpec.GetJewelPrice(), beforeCost);

                // Buttons are disabled before closing so that a second buy can't start during the
                // close animation.
                this.btnBuy.interactable = false;
            this.btnClose.interactable = false;
                OnBtnClose();
            }
            else
            {
                // Shake for 0.5s with strength _shakePos, vibrato 30, randomness 0 and snapping
                // on.
                btnBuy.gameObject.transform.DOShakePosition(0.5f, _shakePos, 30, 0f, true);
                SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_feedback_negative);
                this.btnBuy.interactable = false;
                // The 0.5s delay matches the shake length; the call goes by method name, so
                // renaming OpenJewelShop breaks it without a compile error.
                Invoke("OpenJewelShop", 0.5f);
            }
        }

        void OpenJewelShop()
        {
            // Without a verified connection, nothing opens and the buy button is re-enabled.
            if (SingletonForGameObject<IRVManager>.Instance.currentNetStatus == DorteRia.InternetReachabilityVerifier.Status.NetVerified)
            {
                this.btnBuy.interactable = false;
                // If shop data is already loaded, the shop opens at once; otherwise a cover shows
                // while shop info is fetched, and both the success and failure callbacks hide the
                // cover and re-enable Buy.
                if (SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.hasInitialized == true)
                {
                    OnShopInfoComplete();
                }
                else
                {
                    // 구매 정보 초기화.
                    SingletonForGameObject<CoverManager>.Instance.ShowImmediately(CoverManager.E_Type.PURCHASE_INITIALIZE, true);
                    Singleton<NetworkManager>.Instance.ShopInfo(OnShopInfoComplete, OnShopInfoFail);
                }
            }
            else
            {
                this.btnBuy.interactable = true;
            }
        }

        void OnShopInfoComplete()
        {
            SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);
            // Opens the jewel shop for LIFE with OnBuyItem as its close callback, and hides this
            // panel until that shop closes and OnBuyItem shows it again.
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupJewelShop>(E_Resource.PopupJewelShop).Set(E_JEWEL_FOR_WHAT.LIFE, OnBuyItem);
            slidePanel.SetActive(false);
            this.btnBuy.interactable = true;
        }

        void OnShopInfoFail()
        {
            SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);
            this.btnBuy.interactable = true;
        }

        void OnBuyItem()
        {
            slidePanel.SetActive(true);
        }

        public void OnBtnClose()
        {
            // Disabling both buttons first keeps a second tap from starting another close
            // coroutine.
            this.btnBuy.interactable = false;
            this.btnClose.interactable = false;
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            StartCoroutine(this.ProcessPopupClose());
        }

        public void Set(int itemIdx_, System.Action onClose_)
        {
            _targetIdx = itemIdx_;
            _onClose = onClose_;
            // SetItemType relies on _targetIdx, so the assignment must come first.
            SetItemType();

            bool isItemPurchase = (ItemDefinition.GetGroupIDByItemIDX(_targetIdx) == ItemDefinition.E_ITEM_GROUP.ITEM);
        }

        /// <summary>
        /// The five known idx values map in order to goList positions 0–4 (for example, 21 → 2);
        /// any other idx returns -1, which shows no icon.
        /// </summary>
        int GetItemIndex()
        {
            switch (_targetIdx)
            {
                case 11:
                    return 0;

                case 12:
                    return 1;

                case 21:
                    return 2;

                case 22:
                    return 3;

                case 23:
                    return 4;

            }

            return -1;
        }

    }
}
