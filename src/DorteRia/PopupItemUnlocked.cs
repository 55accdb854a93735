/*
 * Shows a notice that an item or booster has been unlocked. Set records the item idx and close
 * callback, turns on the matching icon in goList and writes the title. Start wires both buttons
 * and plays a scale-and-fade open animation from 60% size. Claim and Close take the same path: the
 * buttons are disabled, the panel animates out, and Hide then runs the close callback once.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine.UI; 
 
namespace DorteRia
{
    public class PopupItemUnlocked : AbstractPopup
    {
        public GameObject slidePanel;
        public GameObject[] goList;
        public Button btnClaim;
        public Button btnClose;
        public Text tfTitle;
        /// <summary>
        /// Close callback from Set; it is the only thing that runs after Claim, since Claim has no
        /// action of its own.
        /// </summary>
        private System.Action _onClose;
        /// <summary>
        /// Item idx from Set; it picks both the icon and the title.
        /// </summary>
        int _targetIdx;
        ItemUserDataSpec _targetSpec;

        private GameObject _bgBlocker;
        private Vector3 _shakePos = 30 * Utils.v3Right;



		public void Start()
		{
            this.btnClaim.onClick.AddListener(this.onBtnClaim);
            this.btnClose.onClick.AddListener(this.OnBtnClose);
            // The panel is hidden at 60% scale and alpha 0 so ProcessPopupOpen can grow and fade
            // it to full size.
            this.slidePanel.SetActive(false);
            this.slidePanel.transform.localScale = 0.6f * Utils.v3One;
            this.slidePanel.GetComponent<CanvasGroup>().alpha = 0f;
            StartCoroutine(this.ProcessPopupOpen());
        }


        protected override void OnShow()
        {
            base.OnShow();
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_in);
            // Re-enabled on every show because closing leaves both buttons disabled.
            this.btnClose.interactable = true;
            this.btnClaim.interactable = true;
        }

        private void SetItemType()
        {
            _targetSpec = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(_targetIdx);

            int i = 0;
            int count = goList.Length;
            // An unknown idx gives -1, which leaves every goList entry hidden.
            var index = GetItemIndex();
            for (i = 0; i < count; i++)
            {
                if (i == index)
                {
                    goList[i].SetActive(true);
                }
                else
                {
                    goList[i].SetActive(false);
                }
            }

            // The title follows the same idx groups as the icons: 11–12 are items and 21–23 are
            // boosters.
            tfTitle.text = GetPopupTitle();
        }

        System.Collections.IEnumerator ProcessPopupOpen()
        {
            this.slidePanel.SetActive(true);
            this.slidePanel.transform.localScale = 0.6f * Utils.v3One;
            this.slidePanel.GetComponent<CanvasGroup>().alpha = 0f;
            this.slidePanel.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
            this.slidePanel.transform.DOScaleX(1f, 0.5f).SetEase(Ease.OutBack);
            this.slidePanel.transform.DOScaleY(1f, 0.5f).SetEase(Ease.OutBack);
            // Waits out the 0.5s scale; the 0.4s fade has already ended by then.
            yield return YieldInstructionCache.WaitForSeconds(0.5f);

            yield break;
        }

        IEnumerator ProcessPopupClose()
        {
            this.slidePanel.transform.DOScaleX(0.6f, 0.5f).SetEase(Ease.InBack);
            this.slidePanel.transform.DOScaleY(0.6f, 0.5f).SetEase(Ease.InBack);
            // The sound and the 0.4s fades start 0.1s into the shrink, so Hide runs at about 0.5s.
            yield return YieldInstructionCache.WaitForSeconds(0.1f);
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);
            slidePanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            // This expects the popup's first child to have an Image to fade.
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
                // Cleared so that a repeated Hide doesn't run it twice.
                _onClose = null;
            }
            base.Hide();
        }
        public void onBtnClaim()
        {
            // Claim goes through the same close path, so the onClose callback from Set runs once
            // the animation ends.
            OnBtnClose();
        }

        public void OnBtnClose()
        {
            // Both buttons are disabled before the coroutine starts, which blocks a second close
            // from a double tap.
            this.btnClaim.interactable = false;
            this.btnClose.interactable = false;
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            StartCoroutine(this.ProcessPopupClose());
        }

        public void Set(int itemIdx_, System.Action onClose_)
        {
            _targetIdx = itemIdx_;
            _onClose = onClose_;
            // SetItemType reads _targetIdx, so the assignment must come first.
            SetItemType();

            bool isItemPurchase = (ItemDefinition.GetGroupIDByItemIDX(_targetIdx) == ItemDefinition.E_ITEM_GROUP.ITEM);
        }

        int GetItemIndex()
        {
            // Maps 11, 12, 21, 22 and 23 to goList positions 0–4 in that order; any other idx
            // gives -1.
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

        string GetPopupTitle()
        {
            switch (_targetIdx)
            {
                case 11:
                case 12:
                    return "Item Unlocked!";
                case 21:
                case 22:
                case 23:
                    return "Booster Unlocked!";
            }

            // An idx outside both groups leaves the title empty.
            return string.Empty;
        }

    }
}
