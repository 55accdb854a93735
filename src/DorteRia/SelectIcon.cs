/*
 * Shows one furniture row as a tappable icon and passes taps to callbacks that its owner supplies
 * through SetData. A first tap plays the expand animation and reports the furniture ID. Once the
 * owner marks the icon selected with ShowExpandedIcon(true), a further tap or the info button
 * tries to buy. If coins fall short, input is blocked while the lock animation runs, then the icon
 * shrinks and the release callback fires. Start registers the button listeners and Destroy removes
 * them.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class SelectIcon : MonoBehaviour
    {
        [SerializeField] public Button selectBtn;
        [SerializeField] public Button infoBtn;
        [SerializeField] public Text tfName;
        [SerializeField] public Text tfPrice;
        [SerializeField] public GameObject[] typeList;

        [HideInInspector] public Image typeIcon;

        [HideInInspector] public SelectIconType type;
        [HideInInspector] public int furnitureIdx;
        public int episodeID;
        public bool isUse;

        private Action<int> _onClick;
        private Action<int> _onBuy;
        private Action _onRelease;
        /// <summary>
        /// Decides what a selectBtn tap does: expand when false, try to buy when true. It is set
        /// through ShowExpandedIcon and cleared by ShrinkIcon.
        /// </summary>
        private bool _isSelected = false;
        private Table_furnitureRow _info;
        private Animator _animator;
        /// <summary>
        /// True from ShowLockedIcon until ShrinkIcon, so taps on either button are ignored while
        /// the lock animation plays.
        /// </summary>
        private bool _onProcess = false;

        private Transform _transform;
        public Transform trans
        {
            get
            {
                if (_transform == null)
                {
                    _transform = gameObject.transform;
                }

                return _transform;
            }
        }

        void Start()
        {
            _isSelected = false;
            _animator = gameObject.GetComponent<Animator>();
            _onProcess = false;
            ShowExpandedIcon(_isSelected);
            selectBtn.onClick.AddListener(OnBtnIcon);
            infoBtn.onClick.AddListener(OnBtnInfo);
        }

        /// <summary>
        /// Only unregisters the listeners added in Start; the component and its GameObject stay
        /// alive.
        /// </summary>
        public void Destroy()
        {
            selectBtn.onClick.RemoveListener(OnBtnIcon);
            infoBtn.onClick.RemoveListener(OnBtnInfo);
        }

        public void SetData(Table_furnitureRow info_, Action<int> onClick_, Action<int> onBuy_, Action onRelease_)
        {
            _onClick = onClick_;
            _onBuy = onBuy_;
            _onRelease = onRelease_;

            _info = info_;
            type = (SelectIconType)info_.type;
            furnitureIdx = info_.furnitureID;
            episodeID = info_.episode;
            tfName.text = info_.name;
            tfPrice.text = info_.price.ToString();

            // Entry i is shown only when type equals i + 1, so type 2 shows typeList[1]; a type of
            // 0 or one larger than the array leaves every entry hidden.
            for (int i = 0, iend = typeList.Length; i < iend; i++)
            {
                if ((int)type == i + 1)
                {
                    typeList[i].SetActive(true);
                }
                else
                {
                    typeList[i].SetActive(false);
                }
            }
        }

        private void OnBtnIcon()
        {
            if (_onProcess)
            {
                return;
            }

            // Reports this tap as the first user input only while AppEventManager has no first
            // click recorded and flags a new member.
            if (SingletonForGameObject<AppEventManager>.Instance.hasFirstClick == false && SingletonForGameObject<AppEventManager>.Instance.isNewMember == true)
            {
                SingletonForGameObject<AppEventManager>.Instance.UserFirstInput("SelectIcon");
            }
              
            if (_isSelected)
            {
                OnBtnInfo();
            }
            else
            {
                // Restarts the expand clip at normalized time 0. _isSelected is not set here, so
                // further taps keep expanding until the owner calls ShowExpandedIcon(true).
                _animator.Play("IC_EXPAND", 0, 0f);
                SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
                if (_onClick != null)
                {
                    _onClick(furnitureIdx);
                }
            }
        }

        private void OnBtnInfo()
        {
            if (_onProcess)
            {
                return;
            }

            // Equal coins are enough: with 80 coins and price 80 the buy callback runs, while with
            // 79 the icon locks and the guide message is shown.
            if (SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.coin < _info.price)
            {
                ShowLockedIcon();
                SingletonForGameObject<LobbyUIManager>.Instance.ShowGuidePlayTutorial("Clear this level to earn coins!", true);
                SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_feedback_negative);
                return;
            }

            if (_onBuy != null)
            {
                SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
                _onBuy(furnitureIdx);
            }
        }

        public void ShowExpandedIcon(bool isShow_)
        {
            _isSelected = isShow_;

            infoBtn.gameObject.SetActive(isShow_);

            if (isShow_ == false)
            {
                PlayAniFromRandomFrame();
            }
        }

        /// <summary>
        /// When the lock clip finishes, OnLockComplete shrinks the icon, which clears _onProcess
        /// again.
        /// </summary>
        public void ShowLockedIcon()
        {
            _onProcess = true;
            AnimationPlayer.PlayMecanim(_animator, "IC_LOCK", OnLockComplete);
        }

        private void OnLockComplete()
        {
            ShrinkIcon();
            if (_onRelease != null)
            {
                _onRelease();
            }
        }

        public void ShrinkIcon()
        {
            AnimationPlayer.PlayMecanim(_animator, "IC_SHRINK");
            _onProcess = false;
            _isSelected = false;
            infoBtn.gameObject.SetActive(false);
        }

        public void PlayAniFromRandomFrame()
        {
            // Range(0, 100) on ints yields 0 to 99, so the idle clip starts somewhere from 0.00 to
            // 0.99 of its length and many icons do not loop in step.
            var randomFrame = UnityEngine.Random.Range(0, 100) * 0.01f;

            // ShowExpandedIcon(false) can reach this before Start has cached the animator, so it
            // is fetched here if needed.
            if (_animator == null)
            {
                _animator = gameObject.GetComponent<Animator>();
            }
            _animator.Play("IC_IDLE", 0, randomFrame);
        }
    }
}
