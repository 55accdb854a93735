/*
 * Runs the settings popup, which toggles music, sound effects and local notifications, opens the
 * rename board, and links or unlinks a Facebook login. Awake wires the buttons, caches the on/off
 * images and syncs them from SoundManager and LocalPushManager. It then sets up the Facebook
 * buttons and, when logged in, starts loading the profile picture. Start fills the user ID and
 * name from DataManager. A successful login goes through DataSyncManager, whose callback reloads
 * the lobby scene.
 */
using Facebook.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupSetting : AbstractPopup
    {
        public GameObject slidePanel;

        public GameObject goFacebook;

        public Button btnChangeName;
        public Text tfName;

        public Button btnNotification;
        public Text tfOnOff;
        public GameObject goOff;

        public Button btnCredit;

        public Button btnClose;

        public Button btnBgm;
        public Button btnSfx;

        public Text tfVersion;
        public Text tfUserID;

        public GameObject goRenamePopup;

        public Image profileImg;
        public GameObject goDummy;

        private GameObject _imgBGMOn;
        private GameObject _imgBGMOff;

        private GameObject _imgSFXOn;
        private GameObject _imgSFXOff;

        private Button _btnFBDisconnect;
        private Button _btnFBConnect;

        private bool _isFBLogin;

        /// <summary>
        /// Awake overwrites this from LocalPushManager.hasPermission, so the initial true lasts
        /// only until then.
        /// </summary>
        private bool _isNotificationOn = true;

        private void Awake()
        {
            btnChangeName.onClick.AddListener(OnBtnChangeName);
            btnNotification.onClick.AddListener(OnBtnNotification);
            btnCredit.onClick.AddListener(OnBtnCredit);
            btnClose.onClick.AddListener(OnBtnClose);

            btnBgm.onClick.AddListener(OnBtnBGM);
            btnSfx.onClick.AddListener(OnBtnSFX);

            // Each toggle button keeps its on image as child 0 and its off image as child 1, and
            // exactly one of the pair is active at a time.
            _imgBGMOn = btnBgm.gameObject.transform.GetChild(0).gameObject;
            _imgBGMOff = btnBgm.gameObject.transform.GetChild(1).gameObject;

            _imgSFXOn = btnSfx.gameObject.transform.GetChild(0).gameObject;
            _imgSFXOff = btnSfx.gameObject.transform.GetChild(1).gameObject;

            // The slide panel starts at 1.2 times its normal scale.
            slidePanel.transform.localScale = 1.2f * Utils.v3One;

            // Both setup calls use the cached children above and the button references, so they
            // must stay after them.
            SetCurrentStatus();
            SetFacebookStatus();
        }

        private void Start()
        {
            tfVersion.text = "1.3.15";

            // The ID shown is the numeric ca_uid converted to text.
            tfUserID.text = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.ca_uid.ToString(); // caid

            tfName.text = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.name;
        }

        private void OnBtnChangeName()
        {
            goRenamePopup.SetActive(true);
            // The rename board is given OnSaveName as its callback each time it opens.
            goRenamePopup.GetComponent<BoardUserName>().SetAction(OnSaveName);

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
        }

        private void OnSaveName()
        {
            goRenamePopup.SetActive(false);
            // Refreshes the label from DataManager rather than from the board, then re-registers
            // the visit reminder push only when notifications are on.
            tfName.text = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.name;
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            if (_isNotificationOn)
                Singleton<LocalPushManager>.Instance.SetVisitRemindPush();
        }

        private void OnBtnNotification()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            // The new flag is written to LocalPushManager.hasPermission, which SetCurrentStatus
            // reads back the next time the popup opens. Turning it on schedules the life-full and
            // visit-reminder pushes, while turning it off cancels every pending local push.
            _isNotificationOn = !_isNotificationOn;
            Singleton<LocalPushManager>.Instance.hasPermission = _isNotificationOn;
            tfOnOff.text = _isNotificationOn ? "On" : "Off";
            goOff.SetActive(!_isNotificationOn);

            if (_isNotificationOn)
            {
                Singleton<LocalPushManager>.Instance.SetLifeFullLocalPush();
                Singleton<LocalPushManager>.Instance.SetVisitRemindPush();
            }
            else
            {
                Singleton<LocalPushManager>.Instance.CancelAllLocalPushNotification();
            }
        }

        private void OnBtnCredit()
        {
        }

        private void OnBtnClose()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            Hide();
        }

        private void OnBtnBGM()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            // The sound flags live on SoundManager, so the popup keeps no copy. Turning music on
            // restarts the lobby track, while turning it off only clears the flag here.
            SingletonForGameObject<SoundManager>.Instance.isBGMOn = !SingletonForGameObject<SoundManager>.Instance.isBGMOn;

            _imgBGMOn.SetActive(SingletonForGameObject<SoundManager>.Instance.isBGMOn);
            _imgBGMOff.SetActive(!SingletonForGameObject<SoundManager>.Instance.isBGMOn);

            if (SingletonForGameObject<SoundManager>.Instance.isBGMOn)
            {
                SingletonForGameObject<SoundManager>.Instance.bgm.Play(E_BGM.st_bgm_lobby_default);
            }
        }

        private void OnBtnSFX()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            SingletonForGameObject<SoundManager>.Instance.isSFXOn = !SingletonForGameObject<SoundManager>.Instance.isSFXOn;

            _imgSFXOn.SetActive(SingletonForGameObject<SoundManager>.Instance.isSFXOn);
            _imgSFXOff.SetActive(!SingletonForGameObject<SoundManager>.Instance.isSFXOn);
        }

        private void SetCurrentStatus()
        {
            _imgBGMOn.SetActive(SingletonForGameObject<SoundManager>.Instance.isBGMOn);
            _imgBGMOff.SetActive(!SingletonForGameObject<SoundManager>.Instance.isBGMOn);

            _imgSFXOn.SetActive(SingletonForGameObject<SoundManager>.Instance.isSFXOn);
            _imgSFXOff.SetActive(!SingletonForGameObject<SoundManager>.Instance.isSFXOn);

            _isNotificationOn = Singleton<LocalPushManager>.Instance.hasPermission;
            tfOnOff.text = _isNotificationOn ? "On" : "Off";
            goOff.SetActive(!_isNotificationOn);
        }

        private void SetFacebookStatus()
        {
            // Child 0 of goFacebook is visible while logged in, and its click logs out. Child 1 is
            // visible while logged out, and its click starts a login.
            _btnFBConnect = goFacebook.transform.GetChild(0).gameObject.GetComponent<Button>();
            _btnFBDisconnect = goFacebook.transform.GetChild(1).gameObject.GetComponent<Button>();

            _btnFBConnect.onClick.AddListener(OnFBDisconnect);
            _btnFBDisconnect.onClick.AddListener(OnFBConnect);

            _isFBLogin = FB.IsLoggedIn;
            _btnFBConnect.gameObject.SetActive(_isFBLogin);
            _btnFBDisconnect.gameObject.SetActive(!_isFBLogin);
            // The placeholder picture stays until GetFBPicture replaces it.
            profileImg.gameObject.SetActive(false);
            goDummy.SetActive(true);   

            // The picture is requested only when the SDK is initialized and a user is logged in.
            if (FB.IsInitialized && FB.IsLoggedIn)
                StartCoroutine(GetFBPicture(Facebook.Unity.AccessToken.CurrentAccessToken.UserId));
        }

        public IEnumerator GetFBPicture(string facebookId)
        {
            // Requests a 110 by 110 square profile picture for the given user id and waits until
            // the download finishes.
            WWW www = new WWW("http://graph.facebook.com/" + facebookId + "/picture?width=110&height=110&type=square&redirect=true");
            yield return www;

            if (www.isDone)
            {
                Texture2D texture = new Texture2D(110, 110);
                texture = www.texture;
                profileImg.gameObject.SetActive(true);
                goDummy.SetActive(false);
                // The sprite covers the whole 110 by 110 texture, with its pivot at the top-right
                // corner.
                profileImg.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, 110, 110), new Vector2(1, 1));    
            }
        }

        protected override void OnHide()
        {
            base.OnHide();
        }
        

        private void OnFBDisconnect()
        {
            // LogOut runs only when a session exists, but the buttons and picture are reset either
            // way.
            if (FB.IsLoggedIn)
                FB.LogOut();

            _btnFBConnect.gameObject.SetActive(false);
            _btnFBDisconnect.gameObject.SetActive(true);
            profileImg.gameObject.SetActive(false);
            goDummy.SetActive(true);
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
        }
        
        private void OnFBConnect()
        {
            // A login is attempted only when the reachability check reports a verified network;
            // otherwise the network-disconnected popup opens. The tap sound plays in both cases.
            if (SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
            {
                System.Collections.Generic.List<string> permissions = new System.Collections.Generic.List<string>();
                permissions.Add("public_profile");
                permissions.Add("email");
                FB.LogInWithReadPermissions(permissions, FBAuthCallback);
            }
            else
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected);
            }
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
        }

        private void FBAuthCallback(ILoginResult result_)
        {
            // If the login ended without a session, nothing happens and the buttons stay as they
            // were.
            if (FB.IsLoggedIn)
            {
                Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
                SingletonForGameObject<DataSyncManager>.Instance.OnFacebookAccountConnected(token.UserId, UpdateDataComplete);
            }
        }

        private void UpdateDataComplete(bool hasUpdated)
        {
            // Runs the same way whatever hasUpdated holds. It marks the account as linked,
            // refreshes the ID and name, calls OnGameClear and reloads the lobby with the
            // EPI_UPGRADE state, then hides the popup.
            _btnFBConnect.gameObject.SetActive(true);
            _btnFBDisconnect.gameObject.SetActive(false);

            tfUserID.text = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.ca_uid.ToString();
            tfName.text = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.name;

            BasicUserData basicUserData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;

            SingletonForGameObject<LobbyUIManager>.Instance.OnGameClear();

            SceneParamData param = new SceneParamData();
            param.state = SceneParamData.State.EPI_UPGRADE;
            SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_LOBBY, param, true);

            Hide();
        }
    }
}
