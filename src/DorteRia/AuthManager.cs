/*
 * Gathers the ids used at login: a number saved under "cauid", the Facebook user id when a session
 * exists, an advertising id that is read from PlayerPrefs or else requested, and the device id.
 * Init must run before LoginDivider, which reads those ids. Init runs its callback at once unless
 * an advertising id request is pending, and then OnADIDComplete runs it. LoginDivider picks local
 * login, a network verify with no Facebook id, or a verify with the Facebook id. A failed verify
 * puts the game into local mode and shows a popup before the result callback runs.
 */
using Facebook.Unity;
using UnityEngine;

namespace DorteRia
{
    public class AuthManager : SingletonForGameObject<AuthManager>
    {
        #region Fields

        public const string INITIAL_ID = "0";

        private bool _isWaiting = false;
        private UnityEngine.Events.UnityAction _OnInitComplete;
        private UnityEngine.Events.UnityAction _OnResult;

        /// <summary>
        /// Stays -1 until SetUserIDs reads or writes "cauid"; a saved 0 means no server id has been
        /// stored.
        /// </summary>
        private int _currentCAID = -1;
        private string _currentFBID = INITIAL_ID;
        private string _adID = INITIAL_ID;
        private string _deviceID = INITIAL_ID;

        private bool hasFBUID = false;

        public bool isPlayedButNeverBeenOnNetUser = false;
        public bool isNewOnThisDeviceUser = false;
        #endregion

        #region Properies

        public int currentCAID { get { return _currentCAID; } }
        public string currentFBID { get { return _currentFBID; } }
        public string adID { get { return _adID; } }
        public string deviceID { get { return _deviceID; } }

        #endregion

        #region Initialization

        public void Init(UnityEngine.Events.UnityAction OnInit_)
        {
            // The callback is stored before SetUserIDs runs. If the ad id request completes at
            // once, OnADIDComplete fires it inside SetUserIDs, and _isWaiting stays true, so the
            // check below does not fire it a second time.
            _OnInitComplete = OnInit_;
            SetUserIDs();

            if (GameConfig.IS_LOCAL || !_isWaiting)
            {
                _OnInitComplete.Invoke();
                _OnInitComplete = null;
            }

            _isWaiting = false;
        }

        private void SetUserIDs()
        {
            _deviceID = Utility.GetDeviceID();

            // On first launch 0 is written and the user is marked new on this device. An existing
            // key holding 0 marks a user who has played but never got a server id.
            if (PlayerPrefs.HasKey("cauid"))
            {
                _currentCAID = PlayerPrefs.GetInt("cauid");
                if(_currentCAID == 0)
                {
                    isPlayedButNeverBeenOnNetUser = true;
                }
            }
            else
            {
                _currentCAID = 0;
                PlayerPrefs.SetInt("cauid", _currentCAID);
                isNewOnThisDeviceUser = true;
            }

            _currentFBID = INITIAL_ID;

            // Without a logged-in session and token the id stays "0", which LoginDivider treats as
            // having no Facebook account.
            if (FB.IsLoggedIn && Facebook.Unity.AccessToken.CurrentAccessToken != null)
            {
                _currentFBID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            }

            // A cached advertising id skips the async request, so Init completes right away.
            if (PlayerPrefs.HasKey("ADID"))
            {
                _adID = PlayerPrefs.GetString("ADID");
            }
            else if (!GameConfig.IS_LOCAL)
            {
                _isWaiting = true;
                LoadADID();
            }
        }

        /// <summary>
        /// The id is saved only when the error string is empty, but completion fires either way. A
        /// false return means the request will not run, so completion fires here instead.
        /// </summary>
        private void LoadADID()
        {
            var status = Application.RequestAdvertisingIdentifierAsync(
                    (advertisingId, trackingEnabled, error) =>
                    {
                        if (error == string.Empty)
                        {
                            _adID = advertisingId;

                            PlayerPrefs.SetString("ADID", _adID);
                        }

                        OnADIDComplete();
                    });

            if (!status)
            {
                OnADIDComplete();
            }
        }

        public void OnADIDComplete()
        {
            _OnInitComplete.Invoke();
            _OnInitComplete = null;
        }
        #endregion

        #region Operations

        /// <summary>
        /// Every path invokes the stored callback once and then clears it.
        /// </summary>
        public void LoginDivider(UnityEngine.Events.UnityAction onResult_)
        {
            _OnResult = onResult_;

            if (GameConfig.IS_LOCAL)
            {
                LocalLogIn();
            }
            else if (_currentFBID.Equals(INITIAL_ID))
            {
                NetworkLogIn();
            }
            else
            {
                FacebookLogin();
            }
        }

        private void LocalLogIn()
        {
            _OnResult.Invoke();
            _OnResult = null;
        }

        private void NetworkLogIn()
        {
            Singleton<NetworkManager>.Instance.Verify(
                INITIAL_ID,
                _deviceID,
                _adID,
                OnVerifyComplete,
                OnVerifyFail
            );
        }

        private void FacebookLogin()
        {
            Singleton<NetworkManager>.Instance.Verify(
                _currentFBID,
                _deviceID,
                _adID,
                OnVerifyComplete,
                OnVerifyFail
            );
        }

        /// <summary>
        /// Saves to "cauid" so the next SetUserIDs reads the server-assigned id.
        /// </summary>
        public void setCAID(int id_)
        {
            _currentCAID = id_;
            PlayerPrefs.SetInt("cauid", _currentCAID);
        }

        private void OnVerifyComplete()
        {
            _OnResult.Invoke();
            _OnResult = null;
        }

        /// <summary>
        /// Switches the rest of the session to local mode. The result callback waits until the
        /// popup calls OnNetworkConnectionLostComplete.
        /// </summary>
        private void OnVerifyFail()
        {
            GameConfig.IS_LOCAL = true;
            GameConfig.IS_LOCAL_ON_APPLAUNCH = true;
            PopupManager.Instance.Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected).Set(OnNetworkConnectionLostComplete, 3, 0);
        }

        private void OnNetworkConnectionLostComplete()
        {
            _OnResult.Invoke();
            _OnResult = null;
        }

        #endregion
    }
}
