/*
 * Shows a positive notice popup in one of three variants. Set or SetNoticeType must run before the
 * opening tween ends: it fills the texts, picks the icon to animate and shrinks it to zero. Start
 * then slides the panel in from the right, after which OnOpenComplete plays a sound and scales
 * that icon up. Closing hides the popup and then calls the stored callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupNoticePositive : AbstractPopup
    {
        public GameObject panel;
        public Button btnOkay;
        public Button btnClose;
        public Text tfTitle;
        public Text tfDescription;
        public Text tfButton;
        public GameObject goType;
        public GameObject goCheck;
        public GameObject goEMark;

        /// <summary>
        /// Called right after Hide on either closing path; it may be null.
        /// </summary>
        private System.Action _onClose;
        /// <summary>
        /// The icon picked by SetNoticeType and grown in OnOpenComplete; it stays null until a
        /// known notice type is set.
        /// </summary>
        private GameObject _curerntImg;
        private PositiveNoticeType _noticeType;

        private const string FACEBOOK_CONNECT_TITLE = "Facebook Connected!";
        private const string FACEBOOK_CONNECT_DESCRIPTION = "Your progress will be saved automatically.";
        private const string FORCE_UPDATE_TITLE = "Update required!";
        private const string FORCE_UPDATE_DESCRIPTION = "You must update your app to continue playing.";
        private const string NORMAL_UPDATE_TITLE = "Update Notice!";
        private const string NORMAL_UPDATE_DESCRIPTION = "New update is now available.";

        public void Start()
        {
            btnOkay.onClick.AddListener(OnBtnOkay);
            btnClose.onClick.AddListener(OnBtnClose);

            // The panel starts one screen width to the right at its current y, then eases to x = 0
            // over 0.6 seconds with an overshoot.
            panel.gameObject.transform.localPosition = new Vector3(Screen.width, panel.gameObject.transform.localPosition.y, 0);

            panel.gameObject.transform.DOLocalMoveX(0, 0.6f, false)
                .SetEase(Ease.OutBack)
                .OnComplete(OnOpenComplete);
        }

        private void OnOpenComplete()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_feedback_positive);
            // The check icon grows to scale 1, while the exclamation icon grows to 1.56.
            if (_noticeType == PositiveNoticeType.FACEBOOK_CONNECT)
            {
                _curerntImg.transform.DOScale(1, 0.6f).SetEase(Ease.OutBack);
            }
            else
            {
                _curerntImg.transform.DOScale(1.56f, 0.6f).SetEase(Ease.OutBack);
            }
        }

        private void OnBtnOkay()
        {
            // Only the connect variant closes from the main button; for both update variants this
            // handler does nothing.
            if (_noticeType == PositiveNoticeType.FACEBOOK_CONNECT)
            {
                Hide();

                if (_onClose != null)
                    _onClose();
            }
        }

        private void OnBtnClose()
        {
            Hide();

            if (_onClose != null)
                _onClose();
        }

        public void Set(System.Action onClose_, PositiveNoticeType type_)
        {
            _onClose = onClose_;
            SetNoticeType(type_);
        }

        public void SetNoticeType(PositiveNoticeType type_)
        {
            _noticeType = type_;
            // Child 0 of goType is shown for the connect notice and child 1 for both update
            // notices. The close button is hidden only for the forced update, which leaves the
            // main button as its only control.
            switch (type_)
            {
                case PositiveNoticeType.FACEBOOK_CONNECT:
                    tfTitle.text = FACEBOOK_CONNECT_TITLE;
                    tfDescription.text = FACEBOOK_CONNECT_DESCRIPTION;
                    goType.transform.GetChild(0).gameObject.SetActive(true);
                    goType.transform.GetChild(1).gameObject.SetActive(false);
                    btnClose.gameObject.SetActive(true);
                    tfButton.text = "Great!";
                    _curerntImg = goCheck;
                    break;
                case PositiveNoticeType.FORCE_UPDATE:
                    tfTitle.text = FORCE_UPDATE_TITLE;
                    tfDescription.text = FORCE_UPDATE_DESCRIPTION;
                    goType.transform.GetChild(0).gameObject.SetActive(false);
                    goType.transform.GetChild(1).gameObject.SetActive(true);
                    btnClose.gameObject.SetActive(false);
                    tfButton.text = "Update!";
                    _curerntImg = goEMark;
                    break;
                case PositiveNoticeType.NORMAL_UPDATE:
                    tfTitle.text = NORMAL_UPDATE_TITLE;
                    tfDescription.text = NORMAL_UPDATE_DESCRIPTION;
                    goType.transform.GetChild(0).gameObject.SetActive(false);
                    goType.transform.GetChild(1).gameObject.SetActive(true);
                    btnClose.gameObject.SetActive(true);
                    tfButton.text = "Update!";
                    _curerntImg = goEMark;
                    break;
                // An unknown type changes only the texts and keeps whatever icon and button state
                // an earlier call set.
                default:
                    tfTitle.text = "Unknown error";
                    tfDescription.text = "Sorry, an unknown error occured.";
                    break;
            }

            // Starts the chosen icon at zero scale so that OnOpenComplete can grow it from
            // nothing.
            _curerntImg.transform.localScale = Utils.v3Zero;
        }
    }
}
