/*
 * Defines the lobby's sliding HUD pieces: bottom buttons for the roadmap and play, an episode
 * furniture gauge, and top bars for coins, jewels, lives and settings. Each derives from
 * SlidableUIBase. SliderAwake picks a slide direction and gap and records the panel's current
 * local position as home. Most StartScene methods call SliderAwake before Show and listener
 * wiring, and the EndScene methods with a body remove click listeners. When a slide finishes,
 * OnSlideComplete clears isMoving, and several pieces then refresh from shared singletons such as
 * DataManager, LifeManager and SoundManager. Button handlers play a tap sound and then either
 * change scene or open a popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#region Contents

namespace DorteRia
{
    /// <summary>
    /// Bottom-left button that leaves the lobby for the roadmap scene.
    /// </summary>
    [System.Serializable]
    public class UIBottomHomeEpiBtn : SlidableUIBase
    {
        public Button homeBtn;

        private CanvasGroup _canvasGroup;

        private int _level;

        /// <summary>
        /// Runs the base setup first, then sets a left slide with a gap of 150. Home is whatever
        /// local position the panel has at the moment this runs.
        /// </summary>
        public override void SliderAwake()
        {
            base.SliderAwake();

            _slideType = SlideType.LEFT;
            _gap = 150;
            _homePosition = panel.transform.localPosition;
        }

        /// <summary>
        /// Does not call SliderAwake itself. AddListener stacks, so calling StartScene twice
        /// without EndScene in between makes one click run OnBtnHome twice.
        /// </summary>
        public void StartScene(bool show = true)
        {
            Show(show);

            homeBtn.onClick.AddListener(OnBtnHome);
        }

        public void EndScene()
        {
            // RemoveAllListeners clears every listener added through code on this button, not only
            // OnBtnHome.
            homeBtn.onClick.RemoveAllListeners();
        }

        public override void OnSlideStart()
        {
        }

        public override void OnSlideComplete()
        {
            isMoving = false;
        }

        /// <summary>
        /// Passes fromClear false to the roadmap scene. It fires the lobby visit effect after the
        /// scene change is requested, then stops the lobby music.
        /// </summary>
        private void OnBtnHome()
        {
            RoadmapSceneParam param = new RoadmapSceneParam();
            param.fromClear = false;

            SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_ROADMAP, param);

            SingletonForGameObject<LobbyUIManager>.Instance.PlayEffectVisitFromLoader();

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
        }

        /// <summary>
        /// Toggles only the button object. The panel itself is left active.
        /// </summary>
        public override void Show(bool isShow_)
        {
            homeBtn.gameObject.SetActive(isShow_);
        }
    }
}
#endregion

namespace DorteRia
{
    /// <summary>
    /// Bottom-right play button. It shows the current level, greys out past the max level, and
    /// shows a fading guide tip after sliding into view.
    /// </summary>
    [System.Serializable]
    public class UIBottomPlayBtn : SlidableUIBase
    {
        public Button playBtn;
        public Text levelTxt;
        public GameObject playGuide;
        public Text guideTxt;
        public Image btnImage;
        public GameObject goMaxLevel;

        /// <summary>
        /// When true, the guide fades out again delay seconds after its fade-in completes.
        /// SetGuideScript sets it.
        /// </summary>
        [HideInInspector]
        public bool guideAutoHide;

        /// <summary>
        /// Seconds between the end of the guide fade-in and the start of the auto-hide fade-out.
        /// </summary>
        [HideInInspector]
        public float delay = 1f;

        /// <summary>
        /// Duration in seconds of each guide fade, both in and out.
        /// </summary>
        [HideInInspector]
        public float playTime = 0.2f;

        private CanvasGroup _canvasGroup;
        private Color _buttonColor;

        private int _level;

        public override void SliderAwake()
        {
            base.SliderAwake();

            _slideType = SlideType.RIGHT;
            _gap = 200;
            _homePosition = panel.transform.localPosition;
            // Grey tint of 120/255 per channel, applied to the button image when the level cannot
            // be played.
            _buttonColor = new Color(0.47058824f, 0.47058824f, 0.47058824f);
        }

        /// <summary>
        /// Order matters here. SliderAwake runs first, so home is captured before anything else.
        /// SetValue uses the user's gid as the level. Because _canvasGroup is only fetched at the
        /// end, the hide call just before it finds no CanvasGroup on the first start and takes the
        /// non-animated branch.
        /// </summary>
        public void StartScene(bool show = true)
        {
            SliderAwake();
            SetValue(SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.gid);
            Show(show);

            ShowPlayGuide(false, true);
            playBtn.onClick.AddListener(onBtnPlay);
            playGuide.SetActive(false);
            _canvasGroup = playGuide.GetComponent<CanvasGroup>();
        }

        public void EndScene()
        {
            playBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Hides the guide as soon as a slide begins, so it never travels with the panel.
        /// </summary>
        public override void OnSlideStart()
        {
            ShowPlayGuide(false, true);
        }

        /// <summary>
        /// Only when visible after the slide does it ask CheckNeedTutorial for a tip. A non-empty
        /// tip is shown and auto-hides under the same conditions that let the guide animate.
        /// </summary>
        public override void OnSlideComplete()
        {
            isMoving = false;

            if (isVisible)
            {
                string tips = CheckNeedTutorial();
                if (tips.Equals(string.Empty) == false)
                {
                    SetGuideScript(tips, isBlinkInfo());
                    ShowPlayGuide(true);
                }
            }
        }

        /// <summary>
        /// Ignores taps while lobby input is off or gid is past the max level. Otherwise it opens
        /// the play popup if a life is left or unlimited mode is on, and the life shop if not.
        /// </summary>
        private void onBtnPlay()
        {
            if (!Lobby.InputActive || !CheckPlayable())
                return;

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            // Reports the first input only for new members who have not clicked yet.
            if(SingletonForGameObject<AppEventManager>.Instance.hasFirstClick == false && SingletonForGameObject<AppEventManager>.Instance.isNewMember)
            {
                SingletonForGameObject<AppEventManager>.Instance.UserFirstInput("PlayButton");
            }

            if (SingletonForGameObject<LifeManager>.Instance.currentLife > 0 || SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode)
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupGamePlay>(E_Resource.PopupGamePlay);
            }
            else
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupLifeShop>(E_Resource.PopupLifeShop);
            }
        }

        /// <summary>
        /// Stores the level that isBlinkInfo checks. Level 12 renders as "#12". Playability comes
        /// from the stored user gid, not from the argument.
        /// </summary>
        public void SetValue(int level)
        {
            _level = level;

            if(CheckPlayable())
            {
                levelTxt.text = Utility.UseStringBuilder("{0}{1}", "#", _level.ToString());
                btnImage.color = Color.white;
            }
            else
            {
                levelTxt.text = string.Empty;
                btnImage.color = _buttonColor;
            }
        }

        /// <summary>
        /// Also toggles the max-level marker. It clears the level text when not playable, but
        /// leaves the text as set when playable.
        /// </summary>
        public override void Show(bool isShow_)
        {
            playBtn.gameObject.SetActive(isShow_);

            if(CheckPlayable() == false)
            {
                goMaxLevel.SetActive(true);
                levelTxt.text = string.Empty;
                btnImage.color = _buttonColor;
            }
            else
            {
                goMaxLevel.SetActive(false);
                btnImage.color = Color.white;
            }
        }

        /// <summary>
        /// Only stores the text and the auto-hide flag. The guide becomes visible through
        /// ShowPlayGuide.
        /// </summary>
        public void SetGuideScript(string txt1_, bool isAutoHide_)
        {
            guideAutoHide = isAutoHide_;
            guideTxt.text = txt1_;
        }

        public void ShowPlayGuide(bool isShow_, bool hasAni_ = true)
        {
            if (isShow_)
            {
                GuideAppear(hasAni_);
            }
            else
            {
                GuideDisAppear(hasAni_);
            }
        }

        /// <summary>
        /// A requested animation is dropped when isBlinkInfo is false or the CanvasGroup is
        /// missing. The animated path starts from alpha 0 and tweens to 1 over playTime, and on
        /// completion may schedule GuideDisAppear after delay.
        /// </summary>
        private void GuideAppear(bool ani = true)
        {
            if (ani)
                ani = isBlinkInfo();

            if (ani && _canvasGroup != null)
            {
                playGuide.SetActive(true);
                _canvasGroup.alpha = 0f;
                DOTween.Kill(playGuide);
                DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 1f, playTime).OnComplete(() =>
                {
                    if (guideAutoHide)
                    {
                        DOVirtual.DelayedCall(delay, () =>
                        {
                            GuideDisAppear();
                        });
                    }
                });
            }
            else
            {
                // This branch writes the alpha without checking for null, so it needs _canvasGroup
                // to have been fetched in StartScene.
                _canvasGroup.alpha = 1f;
                playGuide.SetActive(true);
            }
        }

        /// <summary>
        /// Animation is gated the same way as in GuideAppear. The animated path fades to 0 and only
        /// then deactivates the guide. The plain path deactivates it immediately and leaves the
        /// alpha as it was.
        /// </summary>
        private void GuideDisAppear(bool ani = true)
        {
            if (ani)
                ani = isBlinkInfo();

            if (ani && _canvasGroup != null)
            {
                DOTween.Kill(playGuide);
                DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 0f, playTime).OnComplete(() =>
                {
                    playGuide.SetActive(false);
                    _canvasGroup.alpha = 0f;
                });
            }
            else
            {
                playGuide.SetActive(false);
            }
        }

        //플레이 불가, 새 에피 나올때, 새 스테이지 나올 때, 코인 부족시
        private string CheckNeedTutorial()
        {
            // Checks run in priority order and the first match wins: a pending episode beyond the
            // lobby episode, then gid past max_level, then the cheapest furniture for the lobby
            // episode costing more than the user's coins. An empty string means no tip is shown.
            BasicUserData basic = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            if (basic.episodeID > basic.lobbyEpisode)
            {
                return "New episodes are coming!";
            }
            if (basic.gid > SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level)
            {
                return "New levels are coming!";
            }
            else if (SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetCheapestFurnitureForNow(basic.lobbyEpisode) > basic.coin)
            {
                return "Clear this level to earn coins!";
            }

            return string.Empty;
        }

        /// <summary>
        /// Playable while gid is at most max_level. With max_level 300, gid 300 is playable and gid
        /// 301 is not.
        /// </summary>
        public bool CheckPlayable()
        {
            BasicUserData basic = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            if (basic.gid > SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false while a newer episode is pending. Otherwise it is true only for levels 2
        /// through max_level, so level 1 never animates the guide.
        /// </summary>
        private bool isBlinkInfo()
        {
            BasicUserData basic = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            if (basic.episodeID > basic.lobbyEpisode)
            {
                return false;
            }
            if (_level > 1 && _level <= SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level)
            {
                return true;
            }

            return false;
        }
    }
}
#region Contents

namespace DorteRia
{
    /// <summary>
    /// Bottom-left button that opens the roadmap scene.
    /// </summary>
    [System.Serializable]
    public class UIBottomRoadmapBtn : SlidableUIBase
    {
        public Button roadmapBtn;
        
        private CanvasGroup _canvasGroup;

        private int _level;

        public override void SliderAwake()
        {
            base.SliderAwake();

            _slideType = SlideType.LEFT;
            _gap = 150;
            _homePosition = panel.transform.localPosition;
        }

        /// <summary>
        /// Runs SliderAwake before wiring, so home is recaptured on every start. Pair with EndScene
        /// so listeners do not accumulate.
        /// </summary>
        public void StartScene(bool show = true)
        {
            SliderAwake();
            Show(show);
            
            roadmapBtn.onClick.AddListener(onBtnEnter);
        }

        public void EndScene()
        {
            roadmapBtn.onClick.RemoveAllListeners();
        }

        public override void OnSlideStart()
        {
        }

        public override void OnSlideComplete()
        {
            isMoving = false;
        }

        /// <summary>
        /// Same sequence as the home button: roadmap with fromClear false, then the visit effect,
        /// the tap sound, and the music stop.
        /// </summary>
        private void onBtnEnter()
        {
            RoadmapSceneParam param = new RoadmapSceneParam();
            param.fromClear = false;

            SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_ROADMAP, param);

            SingletonForGameObject<LobbyUIManager>.Instance.PlayEffectVisitFromLoader();

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
        }

        /// <summary>
        /// Toggles only the button object, not the panel.
        /// </summary>
        public override void Show(bool isShow_)
        {
            roadmapBtn.gameObject.SetActive(isShow_);
        }
    }
}
#endregion

namespace DorteRia
{
    /// <summary>
    /// Bottom gauge showing how many furniture items of the focused episode are opened, out of the
    /// total. It can fire a one-shot callback when a tweened fill finishes.
    /// </summary>
    public class UIBottomTrailerProgress : SlidableUIBase
    {
        // 로비
        public GameObject goGauge;
        public GameObject goIcon;
        public GameObject goRewardIcon;
        public Text tfProgress;

        /// <summary>
        /// The gauge dimensions are read from the bar's rect when SliderAwake runs and truncated to
        /// whole units.
        /// </summary>
        private int GAUGE_HEIGHT;
        private int GAUGE_WIDTH;
        private int GAUGE_WIDTH_MIN;
        private RectTransform _barTrans;
        private float currentScale;
        /// <summary>
        /// Fraction of full width that the bar shows once at least one item is opened.
        /// </summary>
        private float minScale;

        private Vector3 _iconPosition;

        /// <summary>
        /// One-shot callback run by OnGaugeFull and then cleared.
        /// </summary>
        private System.Action _OnGaugeFull;
        /// <summary>
        /// Episode that was focused at the last refresh. It lets OnSlideStart detect a change of
        /// focus.
        /// </summary>
        private int _currentEpisode;

        /// <summary>
        /// Keeps the base slide type and gap, and only records home and the gauge metrics.
        /// </summary>
        public override void SliderAwake()
        {
            base.SliderAwake();

            _homePosition = panel.transform.localPosition;
            _barTrans = goGauge.GetComponent<RectTransform>();

            _iconPosition = goIcon.transform.position;
            GAUGE_WIDTH = (int)_barTrans.rect.width;
            GAUGE_HEIGHT = (int)_barTrans.rect.height;
            GAUGE_WIDTH_MIN = 36;
            // With a 360-wide bar, minScale is 36/360 = 0.1.
            minScale = (float)GAUGE_WIDTH_MIN / (float)GAUGE_WIDTH;
            _currentEpisode = UserData.FOCUSED_EPISODE;
        }

        public void StartScene(bool show = true)
        {
            SliderAwake();
            Show(show);
        }

        public void EndScene()
        {
        }

        /// <summary>
        /// Refreshes instantly while visible only if the focused episode changed since the last
        /// check. The tweened refresh follows in OnSlideComplete.
        /// </summary>
        public override void OnSlideStart()
        {
            if (isVisible && _currentEpisode != UserData.FOCUSED_EPISODE)
            {
                _currentEpisode = UserData.FOCUSED_EPISODE;
                SetValue();
            }
        }

        /// <summary>
        /// Always tweens the gauge to the current count after a slide, which also leads to
        /// OnGaugeFull.
        /// </summary>
        public override void OnSlideComplete()
        {
            isMoving = false;
            SetValue(true);
        }

        private void onBtnEnter()
        {
            RoadmapSceneParam param = new RoadmapSceneParam();
            param.fromClear = false;

            SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_ROADMAP, param);

            SingletonForGameObject<LobbyUIManager>.Instance.PlayEffectVisitFromLoader();

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
        }

        public override void Show(bool isShow_)
        {

            panel.SetActive(isShow_);
        }

        /// <summary>
        /// Maps the opened count onto minScale..1 linearly. The first opened item gives minScale,
        /// all items give 1, and none gives 0.
        /// </summary>
        public void SetValue(bool isTween = false, float delay_ = 0)
        {
            var totalFurniture = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(UserData.FOCUSED_EPISODE).totalFurnitureNum;
            var openNum = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(UserData.FOCUSED_EPISODE).GetOpenedFurnitureNum();
            tfProgress.text = totalFurniture == openNum ? "Complete!" : Utility.UseStringBuilder("{0}/{1}", openNum, totalFurniture);

            // With 11 items, 6 opened and minScale 0.1: t = 5/10 × 0.9 = 0.45, so the value is
            // 0.55.
            float t = ((float)openNum - 1) / ((float)totalFurniture - 1) * (1 - minScale);
            float value = openNum == 0 ? 0 : minScale + t;

            if (isTween)
            {
                // Tweens the shared currentScale over 0.3 s after delay_, resizing only the bar
                // width on each update. The reward icon is not touched on this path.
                DOTween.To(() => { return currentScale; }, (float x) =>
              {
                  currentScale = x;
              }, value, 0.3f)
              .OnUpdate(() =>
              {
                  _barTrans.sizeDelta = (GAUGE_WIDTH * currentScale) * Utils.v2Right + GAUGE_HEIGHT * Utils.v2Up;
              })
            .OnComplete(OnGaugeFull).SetDelay(delay_);
            }
            else
            {
                // The instant path also hides the reward icon once every item is opened.
                currentScale = value;
                _barTrans.sizeDelta = (GAUGE_WIDTH * currentScale) * Utils.v2Right + GAUGE_HEIGHT * Utils.v2Up;
                SetRewardVisible(totalFurniture != openNum);
            }
        }

        /// <summary>
        /// Does nothing unless a callback was set with SetComplete. Otherwise it runs the callback,
        /// clears it so it fires once, and asks LobbyUIManager to hide this piece's tween visuals.
        /// </summary>
        private void OnGaugeFull()
        {
            if (_OnGaugeFull != null)
            {
                _OnGaugeFull();
                _OnGaugeFull = null;
                SingletonForGameObject<LobbyUIManager>.Instance.SetTweenVisible(false, this);
            }
        }

        /// <summary>
        /// World position of the icon as captured in SliderAwake, not its live position.
        /// </summary>
        public Vector3 GetIconPos()
        {
            return _iconPosition;
        }

        /// <summary>
        /// A later call replaces any callback that has not fired yet.
        /// </summary>
        public void SetComplete(System.Action OnComplete_)
        {
            _OnGaugeFull = OnComplete_;
        }

        public void SetRewardVisible(bool isShow_)
        {
            goRewardIcon.SetActive(isShow_);
        }
    }
}
#region EPI1.UI

namespace DorteRia
{
    /// <summary>
    /// Top coin counter that counts up or down to the stored coin value after each slide.
    /// </summary>
    [System.Serializable]
    public class UITopCoinBar : SlidableUIBase
    {
        public Text txt;

        /// <summary>
        /// Number currently displayed. It can differ from the stored coins until OnSlideComplete
        /// refreshes it.
        /// </summary>
        private int value;
        private BasicUserData _bsUser;

        public override void SliderAwake()
        {
            base.SliderAwake();

            _slideType = SlideType.UP;
            _gap = 150;
            _homePosition = panel.transform.localPosition;
        }
        /// <summary>
        /// Sets the count without animation, so the first display matches the stored coins.
        /// </summary>
        public void StartScene(bool show = true)
        {
            SliderAwake();

            _bsUser = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            SetValue(_bsUser.coin, false);
            Show(show);
        }

        public void EndScene()
        {
        }

        public override void OnSlideStart()
        {
        }


        /// <summary>
        /// Compares the displayed value with the stored coins. It plays the consume sound when the
        /// display is higher, the add sound when it is lower, and then animates toward the stored
        /// value.
        /// </summary>
        public override void OnSlideComplete()
        {
            isMoving = false;
            if (isVisible)
            {
                if(value > _bsUser.coin)
                {
                    SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_coin_consume);
                }
                else if(value < _bsUser.coin)
                {
                    SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_lobby_sfx_coin_add);
                }
                SetValue(_bsUser.coin);
            }
        }

        public override void Show(bool isShow_)
        {
            panel.SetActive(isShow_);
        }

        private void onBtnCoin()
        {

        }

        /// <summary>
        /// Zero is handled first because the "#,###" format renders 0 as an empty string.
        /// </summary>
        public void SetValue(int value, bool ani = true)
        {
            if (value == 0)
            {
                txt.text = "0";
                return;
            }

            if (ani)
            {
                // Counts from the displayed value to the target over 1 second, rewriting the text
                // on each update. 12345 shows as "12,345" under a culture whose group separator is
                // a comma.
                DOTween.To(() => { return this.value; }, (int x) =>
                {
                    this.value = x;
                }, value, 1f)
                .OnUpdate(() =>
                {
                    txt.text = string.Format("{0:#,###}", this.value);
                });
            }
            else
            {
                this.value = value;
                txt.text = string.Format("{0:#,###}", this.value);
            }
        }
    }
}
#endregion

namespace DorteRia
{
    /// <summary>
    /// Top jewel counter with a button that opens the jewel shop.
    /// </summary>
    [System.Serializable]
    public class UITopJewelBar : SlidableUIBase
    {
        public GameObject goTopbar;
        public Button btnStoreOpen;
        public Text tfJewelCount;

        private int value;
        private BasicUserData _bsUser;

        public override void SliderAwake()
        {
            base.SliderAwake();

            _slideType = SlideType.UP;
            _gap = 150;
            _homePosition = panel.transform.localPosition;
        }

        /// <summary>
        /// Does not call SetValue, so the count is first written when a slide completes while
        /// visible.
        /// </summary>
        public void StartScene(bool show = true)
        {
            SliderAwake();

            _bsUser = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            Show(show);
            btnStoreOpen.onClick.AddListener(OnBtnStoreOpen);
        }

        public void EndScene()
        {
            btnStoreOpen.onClick.RemoveAllListeners();
        }

        public override void OnSlideStart()
        {
        }


        /// <summary>
        /// Same logic as the coin bar, using credit and the jewel sounds.
        /// </summary>
        public override void OnSlideComplete()
        {
            isMoving = false;
            if (isVisible)
            {
                if (value > _bsUser.credit)
                {
                    SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_jewel_consume);
                }
                else if (value < _bsUser.credit)
                {
                    SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_jewel_earn);
                }
                SetValue(_bsUser.credit);
            }
        }

        /// <summary>
        /// Requires a verified connection before asking for shop info, and shows a cover first. The
        /// fail callback hides the cover; the success callback leaves it to the shop popup path.
        /// </summary>
        private void OnBtnStoreOpen()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            if (SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
            {
                SingletonForGameObject<CoverManager>.Instance.ShowImmediately(CoverManager.E_Type.PURCHASE_INITIALIZE);
                Singleton<NetworkManager>.Instance.ShopInfo(OnShopInfoComplete, OnShopInfoFail);
            }
            else
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected);
            }
        }

        private void OnShopInfoComplete()
        {
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupJewelShop>(E_Resource.PopupJewelShop);
        }

        private void OnShopInfoFail()
        {
            SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected);
        }

        public override void Show(bool isShow_)
        {
            goTopbar.gameObject.SetActive(isShow_);
        }

        /// <summary>
        /// Same as the coin bar's SetValue, including the zero short-circuit and the 1-second count
        /// tween.
        /// </summary>
        public void SetValue(int value, bool ani = true)
        {
            if (value == 0)
            {
                tfJewelCount.text = "0";
                return;
            }

            if (ani)
            {
                DOTween.To(() => { return this.value; }, (int x) =>
                {
                    this.value = x;
                }, value, 1f)
                .OnUpdate(() =>
                {
                    tfJewelCount.text = string.Format("{0:#,###}", this.value);
                });
            }
            else
            {
                this.value = value;
                tfJewelCount.text = string.Format("{0:#,###}", this.value);
            }
        }
    }
}
#region Contents

namespace DorteRia
{
    /// <summary>
    /// Top life counter with a countdown timer and a life-shop button that appears only at zero
    /// lives.
    /// </summary>
    [System.Serializable]
    public class UITopLifeBar : SlidableUIBase
    {
        public GameObject goTopbar;
        public Button btnStoreOpen;
        public Text tfLifeCount;
        public Text tfTimer;
        public GameObject goUnlimited;

        private CanvasGroup _canvasGroup;

        private int _level;
        private int _lifeCount;
        private bool _showBtn;
        private Vector3 _vecWorldHome;
        /// <summary>
        /// Accumulates frame time so the display refreshes at fixed intervals.
        /// </summary>
        private float _timeElapsed = 0f;

        public override void SliderAwake()
        {
            base.SliderAwake();

            _slideType = SlideType.UP;
            _gap = 150;
            _homePosition = panel.transform.localPosition;
            _vecWorldHome = panel.transform.position;
            _timeElapsed = 0f;
        }

        /// <summary>
        /// With zero lives the shop button shows and the timer shifts 20 units left. Otherwise it
        /// shifts 2 units left.
        /// </summary>
        public void StartScene(bool show = true)
        {
            SliderAwake();
            Show(show);

            btnStoreOpen.onClick.AddListener(OnBtnStoreOpen);

            _lifeCount = SingletonForGameObject<LifeManager>.Instance.currentLife;
            _showBtn = _lifeCount == 0;
            btnStoreOpen.gameObject.SetActive(_showBtn);
            tfTimer.gameObject.transform.localPosition = _showBtn ? -20f * Utils.v3Right : -2f * Utils.v3Right;
        }

        public void EndScene()
        {
            btnStoreOpen.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Does nothing until LifeManager is ready. Once ready, it picks one of three displays: the
        /// remaining unlimited time, "Full" with the max life count when free charging is at max,
        /// or the current count with the next-charge countdown.
        /// </summary>
        private void Update()
        {
            if (SingletonForGameObject<LifeManager>.Instance.isReady==false)
                return;

            _timeElapsed += Time.deltaTime;
            if (_timeElapsed < 0.1f) //업데이트 할 필요는 없으니 부하를 줄이기위해 0.1초마다 갱신
                return;
            _timeElapsed = 0f;

            tfLifeCount.gameObject.SetActive(!SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode);
            goUnlimited.SetActive(SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode);

            if (SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode)
            {
                tfTimer.text = Utils.parseMinSec((int)SingletonForGameObject<LifeManager>.Instance.GetUnlimitedRemainTime(), true);
            }
            else if (SingletonForGameObject<LifeManager>.Instance.IsFreeChargeMax())
            {
                tfLifeCount.text = SingletonForGameObject<LifeManager>.Instance.maxLife.ToString();
                tfTimer.text = "Full";
            }
            else
            {
                tfLifeCount.text = SingletonForGameObject<LifeManager>.Instance.currentLife.ToString();
                tfTimer.text = Utils.parseMinSec((int)SingletonForGameObject<LifeManager>.Instance.GetNextChargeSeconds(), true);//true->분초만
            }

            // Only repositions the button and timer when the zero-life state flips, not on every
            // refresh.
            _lifeCount = SingletonForGameObject<LifeManager>.Instance.currentLife;
            //목숨 바뀔때마다 shop 버튼, 목숨 남은시간 텍스트 위치 바꿔준다.
            if (_showBtn != (_lifeCount == 0))
            {
                _showBtn = _lifeCount == 0;
                btnStoreOpen.gameObject.SetActive(_showBtn);
                tfTimer.gameObject.transform.localPosition = _showBtn ? -20f * Utils.v3Right : -2f * Utils.v3Right;
            }
        }

        public override void OnSlideStart()
        {

        }

        public override void OnSlideComplete()
        {
            isMoving = false;
        }

        private void OnBtnStoreOpen()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupLifeShop>(E_Resource.PopupLifeShop);
        }

        public override void Show(bool isShow_)
        {
            goTopbar.gameObject.SetActive(isShow_);
        }
    }
}
#endregion

namespace DorteRia
{
    /// <summary>
    /// Top settings button that opens the settings popup.
    /// </summary>
    public class UITopSettingBtn : SlidableUIBase
    {
        // 로비
        public Button btnSetting;

        /// <summary>
        /// Also subscribes the click handler here, so the listener is added each time SliderAwake
        /// runs, including from StartScene.
        /// </summary>
        public override void SliderAwake()
        {
            base.SliderAwake();

            _slideType = SlideType.UP;
            _gap = 150;
            _homePosition = panel.transform.localPosition;
            btnSetting.onClick.AddListener(OnBtnSetting);
        }

        public void StartScene(bool show = true)
        {
            SliderAwake();
            Show(show);
        }

        public override void OnSlideStart()
        {
        }

        public override void OnSlideComplete()
        {
            isMoving = false;
        }

        private void OnBtnSetting()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupSetting>(E_Resource.PopupSetting);
        }

        /// <summary>
        /// Toggles only the button object, not the panel.
        /// </summary>
        public override void Show(bool isShow_)
        {
            btnSetting.gameObject.SetActive(isShow_);
        }
    }
}
