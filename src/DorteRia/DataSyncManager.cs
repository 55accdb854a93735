/*
 * Brings the local user data and the server copy held in userServerData into line. Init fetches
 * the server user. On success it compares local gid with the server level: a higher local gid
 * uploads local data, a lower one overwrites local data with the server's, and equal values change
 * nothing. The Facebook path verifies with the Facebook id, records "fbl", fetches the user again,
 * runs the same comparison and reports true or false through the login callback. The event methods
 * send their groups of updates after an episode clear, a level clear or a jewel change.
 */
using UnityEngine;

namespace DorteRia
{
    public class DataSyncManager : SingletonForGameObject<DataSyncManager>
    {
        #region Fields

        public UserGetRes userServerData;
        public FurnitureGetRes furnitureGetRes;

        private UnityEngine.Events.UnityAction _onInit;
        private UnityEngine.Events.UnityAction<bool> _onLoginComplete;

        private AuthManager _authManager;
        private BasicUserData _bsUserData;
        private bool _isSameUser = true;

        private string _fbID = string.Empty;

        #endregion

        #region Initialization
        /// <summary>
        /// In local mode the callback runs at once and no request is made. The manager references
        /// are still cached for later Facebook calls, and they need DataManager's user data to be
        /// loaded already.
        /// </summary>
        public void Init(UnityEngine.Events.UnityAction onInit_)
        {
            if (GameConfig.IS_LOCAL)
            {
                onInit_.Invoke();
            }

            _onInit = onInit_;

            _authManager = SingletonForGameObject<AuthManager>.Instance;
            _bsUserData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;

            if (!GameConfig.IS_LOCAL)
            {
                Singleton<NetworkManager>.Instance.UserGet(OnUserGetComplete, OnUserGetFail);
            }
        }

        /// <summary>
        /// The sync runs before the callback, so callers see data that already matches the server.
        /// </summary>
        private void OnUserGetComplete()
        {
            DataSyncLevelDivider();
            _onInit.Invoke();
            _onInit = null;
        }

        /// <summary>
        /// A failed fetch switches to local mode but still runs the callback, so startup goes on.
        /// </summary>
        private void OnUserGetFail()
        {
            GameConfig.IS_LOCAL = true;
            GameConfig.IS_LOCAL_ON_APPLAUNCH = true;
            _onInit.Invoke();
            _onInit = null;
        }

        /// <summary>
        /// The id is updated before the comparison. Example: local gid 12 against server level 10
        /// uploads; local 8 against 10 downloads; 10 against 10 does nothing.
        /// </summary>
        private void DataSyncLevelDivider()
        {
            _bsUserData.UpdateCAID(userServerData.user.uid);

            var isLocalDataBehind = _bsUserData.gid > userServerData.user.level;
            var isAmongEqual = _bsUserData.gid == userServerData.user.level;

            if (!isAmongEqual)
            {
                if (isLocalDataBehind)
                {
                    UpdateServerWithLocalData();
                }
                else
                {
                    UpdateLocalWithServerData();
                }
            }
        }

        /// <summary>
        /// Replaces basic data, items, boosters, unlimited-life count and furniture with the
        /// server's values.
        /// </summary>
        private void UpdateLocalWithServerData()
        {
            _bsUserData.UpdateWithServerData(userServerData);
            SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.UpdateWithServerData(userServerData.item, userServerData.booster);
            SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.UpdateUnlimitedLifeCountWithServerData(userServerData.user.life_time);
            SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.UpdateAllWithServerData(userServerData.furniture);
        }

        /// <summary>
        /// Sends four update requests, plus a nickname request only when the local name differs
        /// from the server's.
        /// </summary>
        public void UpdateServerWithLocalData()
        {
            Singleton<NetworkManager>.Instance.UserUpdate();
            Singleton<NetworkManager>.Instance.UserBoosterSet();
            Singleton<NetworkManager>.Instance.UserIngameItemSet();
            Singleton<NetworkManager>.Instance.FurnitureAllSet();
            if (!userServerData.user.nickname.Equals(_bsUserData.name))
            {
                Singleton<NetworkManager>.Instance.NickName(_bsUserData.name);
            }
        }
        #endregion

        #region Operations

        public void OnFacebookAccountConnected(string fbID_, UnityEngine.Events.UnityAction<bool> onLoginComplete_)
        {
            _onLoginComplete = onLoginComplete_;
            _fbID = fbID_;
            AfterFacebookNet();
        }

        /// <summary>
        /// Public, so it can verify again with the Facebook id stored by
        /// OnFacebookAccountConnected.
        /// </summary>
        public void AfterFacebookNet()
        {
            Singleton<NetworkManager>.Instance.Verify(
                _fbID,
                _authManager.deviceID,
                _authManager.adID,
                OnFBRegisterComplete,
                OnFBRegisterFail
            );
        }

        private void OnFBRegisterFail()
        {
            _onLoginComplete.Invoke(false);
        }

        /// <summary>
        /// Sets the "fbl" flag once the verify succeeds, then fetches the user record before
        /// deciding which side wins.
        /// </summary>
        private void OnFBRegisterComplete()
        {
            PlayerPrefsManager.SetInt("fbl", 1);
            Singleton<NetworkManager>.Instance.UserGet(OnFBUserGetComplete, OnFBUserGetFail);
        }

        /// <summary>
        /// Same rule as DataSyncLevelDivider, but here the id is updated after the sync, not
        /// before.
        /// </summary>
        private void OnFBUserGetComplete()
        {
            var isAmongEqual =
                (_bsUserData.gid == userServerData.user.level)
            ;

            var isLocalDataBehind =
                (_bsUserData.gid > userServerData.user.level)
            ;

            if (!isAmongEqual)
            {
                if (isLocalDataBehind)
                {
                    UpdateServerWithLocalData();
                }
                else
                {
                    UpdateLocalWithServerData();
                }
            }
            _bsUserData.UpdateCAID(userServerData.user.uid);
            _onLoginComplete.Invoke(true);
        }

        /// <summary>
        /// Uploads when the local side is chosen and downloads otherwise, then updates the id and
        /// reports success.
        /// </summary>
        private void OnUserSelect(bool isLocal_)
        {
            if (isLocal_)
            {
                UpdateServerWithLocalData();
            }
            else
            {
                UpdateLocalWithServerData();
            }
            _bsUserData.UpdateCAID(userServerData.user.uid);
            _onLoginComplete.Invoke(true);
        }

        private void OnFBUserGetFail()
        {
            _onLoginComplete.Invoke(false);
        }

        public void OnEpisodeCleared()
        {
            Singleton<NetworkManager>.Instance.UserUpdate();
            Singleton<NetworkManager>.Instance.FurnitureAllSet();
        }

        public void OnLevelCleared()
        {
            // Sends the remaining move count read from GameState together with the furniture
            // state.
            Singleton<NetworkManager>.Instance.GameEnd(SingletonForGameObject<GameState>.Instance.RemainMove);
            Singleton<NetworkManager>.Instance.FurnitureAllSet();
        }

        public void OnJewelChange()
        {
            Singleton<NetworkManager>.Instance.UserUpdate();
            Singleton<NetworkManager>.Instance.FurnitureAllSet();
            Singleton<NetworkManager>.Instance.UserBoosterSet();
            Singleton<NetworkManager>.Instance.UserIngameItemSet();
        }

        /// <summary>
        /// True when local gid is ahead, or when levels match but local credit differs from the
        /// server jewel count. Example: gid 10, level 10, credit 50 against jewel 40 gives true.
        /// </summary>
        private bool CheckDivergedUser()
        {
            if (_bsUserData.gid > userServerData.user.level)
            {
                return true;
            }
            if (_bsUserData.gid == userServerData.user.level && _bsUserData.credit != userServerData.user.jewel)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
