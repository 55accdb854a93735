/*
 * Runs the startup chain behind the loading screen and drives its progress bar. Each stage's
 * callback starts the next one: Facebook init, network check, then either offline mode or a config
 * request, followed by auth, login, SDK init, data load and data sync. Every stage adds a fixed
 * share to targetScale, whose setter asks SetGauge to tween the bar. While a tween runs, new
 * requests are dropped, and OnGaugeFull re-tweens toward the latest target. Once sync has set
 * hasFinished and the bar passes 98%, LoadAllComplete shows the play, Facebook and settings
 * buttons, first loading the Prologue scene additively for users without a name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using System;
using System.Collections.Generic;

namespace DorteRia
{
    public class Loader : SingletonForGameObject<Loader> {
        public GameObject       bar;
        public Text             tfUID;
        public Text             tfProgress;
        public Image            blockerImg;

        public GameObject       goPlay;
        public GameObject       goFacebook;
        public GameObject       goSetting;
        public CanvasGroup      progressGroup;

        public Canvas           popupCanvas;

        /// <summary>
        /// Value the bar currently shows, moved by the DOTween tween in SetGauge; 0.5 gives a bar
        /// 173.5 wide and the text "50%".
        /// </summary>
        public float currentScale;
        /// <summary>
        /// Persistent object created in OnScene that carries the data, scene transition and sync
        /// managers.
        /// </summary>
        GameObject StarTrailer;

        private float _targetScale;

        /// <summary>
        /// Every write, including +=, stores the new goal and immediately calls SetGauge, so each
        /// stage's progress passes through the gauge lock described there.
        /// </summary>
        public float targetScale
        {
            get { return _targetScale; }
            set
            {
                _targetScale = value;
                SetGauge(_targetScale);
            }
        }

        /// <summary>
        /// Set only at the end of OnSyncComplete; until then OnGaugeFull keeps re-tweening instead
        /// of finishing, even when the bar is near full.
        /// </summary>
        bool    hasFinished;

        /// <summary>
        /// Shares added as each stage completes. With the 0.35 fake start they total 1.0 (0.35 +
        /// 0.15 FB + 0.05 config + 0.05 auth + 0.1 login + 0.2 SDK + 0.1 data), since the offline,
        /// config-success and config-fail paths each add RATE_CONFIG once. RATE_DEFAULT is only the
        /// lower bound of the random fake start.
        /// </summary>
        readonly float RATE_SDK         = 0.2f;
        readonly float RATE_FBINIT      = 0.15f;
        readonly float RATE_AUTH        = 0.05f;
        readonly float RATE_CONFIG      = 0.05f;
        readonly float RATE_LOGIN       = 0.1f;
        readonly float RATE_DATASET     = 0.1f;
        readonly float RATE_FAKE        = 0.35f;
        readonly float RATE_DEFAULT     = 0.21f;

        /// <summary>
        /// Full-bar size; the width scales with currentScale while the height stays fixed.
        /// </summary>
        readonly int    BAR_WIDTH   = 347;
        readonly int    BAR_HEIGHT  = 39;

        /// <summary>
        /// Lock held from the start of SetGauge until OnGaugeFull or the untweened branch releases
        /// it; while it is true, SetGauge ignores calls.
        /// </summary>
        bool    onTween;
        RectTransform    barTrans;

        bool    isFacebookLogin;
        bool    isNetworkOn;
        /// <summary>
        /// Handshake for the update-notice path: both OnUpdateClosed and OnAuthTempInit must
        /// happen, in either order. The first to arrive clears this flag, and the second, seeing it
        /// false, calls OnAuthInit.
        /// </summary>
        bool    isWaitingAuth;

        protected override void DorteRiaAwake()
        {
            base.DorteRiaAwake();

            // Startup waits for the first active-scene change; OnScene unsubscribes itself so the
            // chain runs only once.
            SceneManager.activeSceneChanged += OnScene;

            GameConfig.appStartTime = DateTime.Now;

            // The buttons stay hidden until ShowCompleteDisplay pops them in.
            goPlay.SetActive(false);
            goFacebook.SetActive(false);
            goSetting.SetActive(false);
        }

        public void OnScene(Scene Scene, Scene aMode)
        {
            SceneManager.activeSceneChanged -= OnScene;

            // DontDestroyOnLoad keeps these managers alive across later scene loads.
            StarTrailer = new GameObject();
            StarTrailer.name = "StarTrailer";
            StarTrailer.AddComponent<DataManager>();
            StarTrailer.AddComponent<SceneTransitionManager>();
            StarTrailer.AddComponent<DataSyncManager>();
            DontDestroyOnLoad( StarTrailer );

            barTrans = bar.GetComponent<RectTransform>();

            //UI 그리기 전에 프로그래스바 fake하게 돌려주자
            float fake = UnityEngine.Random.Range( RATE_DEFAULT, RATE_FAKE );
            float defaultPlus = RATE_FAKE - fake;

            // Random.Range on floats includes both ends, so fake lies in [0.21, 0.35] and
            // defaultPlus tops it up to exactly 0.35. For example, with fake 0.25 the first write
            // tweens to 0.25, and the second write (0.35) is dropped by the busy gauge and picked
            // up when OnGaugeFull re-tweens.
            targetScale = fake;
            targetScale += defaultPlus;

            InitFacebookSDK();
        }

        private void InitFacebookSDK()
        {
            if( FB.IsInitialized ) {
                // Signal an app activation App Event
                FB.ActivateApp();
            } else {
                // Initialize the Facebook SDK
                FB.Init( OnFBInitialize );
            }
        }

        /// <summary>
        /// Records whether a Facebook session already exists, adds the Facebook share and starts
        /// polling the network check.
        /// </summary>
        private void OnFBInitialize()
        {
            if( FB.IsInitialized ) {
                // Signal an app activation App Event
                FB.ActivateApp();
            } else {
            }

            isFacebookLogin = FB.IsLoggedIn;

            targetScale += RATE_FBINIT;

            StartCoroutine( "CheckNetVerificationComplete" );
        }


        /// <summary>
        /// Waits one frame, then polls every 0.2 s while IRVManager still reports
        /// PendingVerification; any other status ends the wait.
        /// </summary>
        private IEnumerator CheckNetVerificationComplete()
        {
            yield return null;

            while(SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.PendingVerification)
            {
                yield return YieldInstructionCache.WaitForSeconds(0.2f);
            };

            OnNetVerifiedComplete();
        }


        private void OnNetVerifiedComplete()
        {
            // Only NetVerified counts as online; any other settled status turns on local mode for
            // this launch.
            isNetworkOn = SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.NetVerified;
            GameConfig.IS_LOCAL = !isNetworkOn;
            GameConfig.IS_LOCAL_ON_APPLAUNCH = !isNetworkOn;

            if (GameConfig.IS_LOCAL)
            {
                // The offline path skips the config request, so it adds the config share itself
                // and goes straight to auth init.
                targetScale += RATE_CONFIG;

                SingletonForGameObject<AuthManager>.Instance.Init( OnAuthInit );
            }
            else
            {
                // The online path adds its config share later, in OnConfigSuccess or
                // OnConfigCompleteFail.
                Singleton<NetworkManager>.Instance.Config(null, null);
            }
        }

        public void OnConfigSuccess(ConfigResData res_)
        {
            // Versions up to 31 continue straight to auth. Higher versions hide the bar and show
            // an update notice, which is the forced kind when force_update is 1, while auth
            // initializes in parallel through OnAuthTempInit. Example: version 32 with
            // force_update 0 gives the normal update notice.
            if (res_.version <= 31)
            {
                isWaitingAuth = false;
                SingletonForGameObject<AuthManager>.Instance.Init(OnAuthInit);
            }
            else
            {
                isWaitingAuth = true;
                progressGroup.alpha = 0;

                if (res_.force_update == 1)
                    PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupNoticePositive>(E_Resource.PopupNoticePositive).Set(OnUpdateClosed, DorteRia.PositiveNoticeType.FORCE_UPDATE);
                else
                    PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupNoticePositive>(E_Resource.PopupNoticePositive).Set(OnUpdateClosed, DorteRia.PositiveNoticeType.NORMAL_UPDATE);

                SingletonForGameObject<AuthManager>.Instance.Init(OnAuthTempInit);
            }

            // Added on both branches, so the bar advances regardless of the update notice.
            targetScale += RATE_CONFIG;
        }

        public void OnConfigFail(int errorCode_)
        {
            // Shows the disconnected popup with code 2, passing OnConfigCompleteFail as the
            // callback to Set.
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.
                Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected).
                Set(OnConfigCompleteFail, 2);
        }

        /// <summary>
        /// Falls back to local mode for this launch and resumes the chain at auth init.
        /// </summary>
        public void OnConfigCompleteFail()
        {
            GameConfig.IS_LOCAL = true;
            GameConfig.IS_LOCAL_ON_APPLAUNCH = true;

            SingletonForGameObject<AuthManager>.Instance.Init( OnAuthInit );

            targetScale += RATE_CONFIG;
        }

        

        /// <summary>
        /// Restores the bar, then plays its half of the isWaitingAuth handshake.
        /// </summary>
        private void OnUpdateClosed()
        {
            progressGroup.alpha = 1;
            if (isWaitingAuth)
            {
                isWaitingAuth = false;
            }
            else
            {
                OnAuthInit();
            }
        }

        public void OnAuthTempInit()
        {
            if (isWaitingAuth)
            {
                isWaitingAuth = false;
            }
            else
            {
                OnAuthInit();
            }
            
        }

        /// <summary>
        /// Adds the auth share and hands the login choice to AuthManager.LoginDivider, with OnLogin
        /// as the callback.
        /// </summary>
        public void OnAuthInit()
        {
            targetScale += RATE_AUTH;

            SingletonForGameObject<AuthManager>.Instance.LoginDivider( OnLogin );
        }

        /// <summary>
        /// Initializes app events, shows the device ID in the UID text, and defers SDK init by one
        /// frame through the coroutine.
        /// </summary>
        public void OnLogin()
        {
            //SDK
            SingletonForGameObject<AppEventManager>.Instance.init();
            targetScale += RATE_LOGIN;

            tfUID.text = SingletonForGameObject<AuthManager>.Instance.deviceID;
            StartCoroutine(DorteRiaAwakeCoroutine());
        }

        IEnumerator DorteRiaAwakeCoroutine()
        {
            yield return null;
            SingletonForGameObject<DorteRiaDK>.Instance.Initialize( OnDorteRiaInitialize );
        }

        private void OnDorteRiaInitialize()
        {
            SingletonForGameObject<SceneTransitionManager>.Instance.Init();
            targetScale += RATE_SDK;

            // All three stores get the same fixed "common" key, so local packets, local data and
            // player prefs share one namespace.
            string uid = "common";
            Singleton<LocalPacketManager>.Instance.SetUID(uid);
            Singleton<LocalDataManager>.Instance.SetUID(uid);
            PlayerPrefsManager.SetUID(uid);

            // The callback is assigned before Init so that it is in place whenever data readiness
            // fires.
            SingletonForGameObject<DataManager>.Instance.OnDataReady = OnLoadMyinfo;
            SingletonForGameObject<DataManager>.Instance.Init();
        }
        public void OnLoadMyinfo()
        {
            SingletonForGameObject<DataSyncManager>.Instance.Init(OnSyncComplete);
        }

        private void OnSyncComplete()
        {
            SingletonForGameObject<AppEventManager>.Instance.SendLaunchAppevent();

            OptionSpecData optionSpecData = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData;

            // The life timer uses the option spec's max_life and life_time.
            SingletonForGameObject<LifeManager>.Instance.StartTimer(optionSpecData.max_life,optionSpecData.life_time);
            SingletonForGameObject<LifeManager>.Instance.SetLifeAndRefreshSeconds();

            // Old notifications are cleared before the life-full and visit-reminder pushes are
            // scheduled; a push that launched the app is reported with its ID.
            Singleton<LocalPushManager>.Instance.ClearPushedNotifications();
            Singleton<LocalPushManager>.Instance.SetLifeFullLocalPush();
            if ( Singleton<LocalPushManager>.Instance.hasLaunchedFromPush )
            {
                SingletonForGameObject<AppEventManager>.Instance.NotificationFeedback( Singleton<LocalPushManager>.Instance.pushID );
            }
            Singleton<LocalPushManager>.Instance.SetVisitRemindPush();

            // Set before the last share is added, so the gauge loop can finish once the bar passes
            // 98%.
            hasFinished = true;
            
            targetScale += RATE_DATASET;
        }

        void LoadAllComplete()
        {
            SingletonForGameObject<SoundManager>.Instance.bgm.Play(E_BGM.st_bgm_ingame_playing_1);
            SingletonForGameObject<SoundManager>.Instance.SetUserInitialSoundStat();

            // Users who have set a name go straight to the buttons; others first get the Prologue
            // scene loaded additively on top of the loader.
            if ( SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.hasSetName )
            {
                ShowCompleteDisplay();
            }
            else
            {
                StartCoroutine( "LoadPrologue" );
            }

        }

        IEnumerator LoadPrologue()
        {
            AsyncOperation asyncScene = SceneManager.LoadSceneAsync( "Prologue", LoadSceneMode.Additive );
            yield return asyncScene;
            ShowCompleteDisplay();
        }

        void ShowCompleteDisplay()
        {
            float fadeTime = 0.5f;
            // The other animations are timed against this 0.5 s fade: play pops in at 0.5 s, the
            // Facebook button at 0.7 s, and settings fade in from 1.0 s.
            progressGroup.DOFade( 0,fadeTime );

            if( FB.IsLoggedIn || GameConfig.IS_LOCAL )
            {
                // With a Facebook session or in local mode, no Facebook button is shown and the
                // play button moves down 80 units.
                goPlay.transform.localPosition -= 80f * Utils.v3Up;
            }
            else
            {
                goFacebook.transform.localScale = 0f * Utils.v3One;

                // The "fbl" pref picks the label: 1 gives "Played before?", while any other value
                // or a missing key gives "Save your progress".
                if(PlayerPrefsManager.HasKey("fbl"))
                {
                    if (PlayerPrefsManager.GetInt("fbl") == 1)
                    {
                        goFacebook.transform.GetChild(1).GetComponent<LocalizationText>().text = "Played before?";
                    }
                    else
                    {
                        goFacebook.transform.GetChild(1).GetComponent<LocalizationText>().text = "Save your progress";
                    }
                }
                else
                {
                    goFacebook.transform.GetChild(1).GetComponent<LocalizationText>().text = "Save your progress";

                }

                goFacebook.SetActive(true);
                goFacebook.transform.DOScale( Utils.v3One, 0.5f ).SetDelay( fadeTime + 0.2f ).SetEase(Ease.OutBounce);
                goFacebook.GetComponent<Button>().onClick.AddListener(OnBtnFacebook);
            }
            
            goPlay.transform.localScale = 0f * Utils.v3One;
            goPlay.SetActive(true);
            goPlay.transform.DOScale( Utils.v3One, 0.5f ).SetDelay( fadeTime ).SetEase(Ease.OutBounce);
            goPlay.GetComponent<Button>().onClick.AddListener(OnBtnPlay);


            goSetting.SetActive(true);
            goSetting.GetComponent<UILoaderSetting>().Init();

            goSetting.GetComponent<CanvasGroup>().alpha = 0;
            goSetting.GetComponent<CanvasGroup>().DOFade( 1, 0.5f ).SetDelay( fadeTime + 0.5f );
        }


        #region gauge
        /// <summary>
        /// Tween time is 0.3 s, or 0 for a target of 0. Each frame of the tween resizes the bar and
        /// writes the truncated percentage, so 0.987 shows "98%". The untweened branch sets the bar
        /// directly and releases the lock itself.
        /// </summary>
        void SetGauge(float target_, bool hasTween_ = true)
        {
            if (onTween)
                return;


            onTween = true;

            float time_;
            if (target_ == 0f)
                time_ = 0f;
            else
                time_ = 0.3f;

            if(hasTween_)
                DOTween.To(() => currentScale, x => currentScale = x, target_, time_).OnUpdate
                (() =>
                    {
                        barTrans.sizeDelta = BAR_WIDTH * currentScale * Utils.v2Right + BAR_HEIGHT * Utils.v2Up;
                        tfProgress.text = ((int)(currentScale * 100)).ToString() + "%";
                    }
                ).OnComplete(OnGaugeFull);
            else
            {
                currentScale = targetScale;
                barTrans.sizeDelta = BAR_WIDTH * currentScale * Utils.v2Right + BAR_HEIGHT * Utils.v2Up;
                tfProgress.text = ((int)(currentScale * 100)).ToString() + "%";

                onTween = false;
            }
        }

        /// <summary>
        /// Runs at the end of every tween. Once sync has finished and the bar is above 0.98, it
        /// snaps the bar without a tween and runs LoadAllComplete. Otherwise it releases the lock
        /// and tweens toward the current targetScale. This repeats every 0.3 s even when the target
        /// has not changed, so the loop keeps checking until loading finishes.
        /// </summary>
        void OnGaugeFull()
        {
            if (hasFinished && currentScale > 0.98)
            {
                SetGauge(SingletonForGameObject<AppEventManager>.Instance.isNewMember ? 0.99f : 1f , false);
                LoadAllComplete();
            }
            else
            {
                onTween = false;
                SetGauge(targetScale);
            }
        }
        #endregion

        #region Button Event Handling
        void OnBtnPlay()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            SingletonForGameObject<SoundManager>.Instance.bgm.Stop();

            // Music stops and the blocker fades to opaque over 1 s before
            // Container.OnAppLoadingComplete runs.
            blockerImg.DOFade(1,1).OnComplete( SingletonForGameObject<Container>.Instance.OnAppLoadingComplete );
        }

        void OnBtnFacebook()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            // Login is attempted only with a verified network; otherwise the disconnected popup
            // shows and nothing else changes.
            if (SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
            {
                List<string> permissionsList = new List<string>() { "public_profile", "email" };

                FB.LogInWithReadPermissions(permissionsList, FBAuthCallback);

            }
            else
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.
                 Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected);
            }


 
        }

        /// <summary>
        /// On a successful login, the button's listener is swapped for
        /// DataSyncManager.AfterFacebookNet, both buttons are locked, and a wait cover stays up
        /// while the Facebook user ID is linked. A failed or cancelled login leaves the screen
        /// unchanged.
        /// </summary>
        void FBAuthCallback(ILoginResult result_)
        {
            if( FB.IsLoggedIn )
            {
                goFacebook.GetComponent<Button>().onClick.RemoveAllListeners();
                goFacebook.GetComponent<Button>().onClick.AddListener(SingletonForGameObject<DataSyncManager>.Instance.AfterFacebookNet);
                goFacebook.GetComponent<Button>().interactable = false;
                goPlay.GetComponent<Button>().interactable = false;

                Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;

                SingletonForGameObject<CoverManager>.Instance.ShowImmediately( CoverManager.E_Type.WAIT_PACKET, true );
                SingletonForGameObject<DataSyncManager>.Instance.OnFacebookAccountConnected( token.UserId, UpdateDataComplete );
            }
            else
            {
            }
        }

        /// <summary>
        /// Receives whether the account link updated data; both outcomes drop the wait cover and
        /// keep the progress group hidden. On success the button reads "Saved!", shrinks away and
        /// play is re-enabled. On failure popup code 4 shows and both buttons are re-enabled for a
        /// retry.
        /// </summary>
        void UpdateDataComplete( bool hasUpdated)
        {
            SingletonForGameObject<CoverManager>.Instance.Hide( CoverManager.E_Type.WAIT_PACKET );

            if( hasUpdated )
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupNoticePositive>(E_Resource.PopupNoticePositive).Set(null, DorteRia.PositiveNoticeType.FACEBOOK_CONNECT);

                goFacebook.transform.GetChild(1).GetComponent<LocalizationText>().text = "Saved!";
                goFacebook.transform.DOScale( Utils.v3Zero, 0.5f ).SetEase(Ease.InQuart);
                goPlay.transform.DOMoveY( goFacebook.transform.localPosition.y + 20f, 0.5f ).SetDelay( 0.2f ).SetEase(Ease.OutQuart);

                goPlay.GetComponent<Button>().interactable = true;
                progressGroup.alpha = 0;
            }
            else
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.
                    Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected).
                    Set(null, 4);
                goFacebook.GetComponent<Button>().interactable = true;
                goPlay.GetComponent<Button>().interactable = true;
                progressGroup.alpha = 0;
            }
        }
        #endregion

        public void StartScene()
        {

        }

        public void EndScene()
        {

        }
    }
}
