/*
 * Sends game requests to a server over HTTP as JSON POSTs and routes each reply to a matching
 * handler that updates local user, shop and config data. A public request method such as Verify or
 * ShopItem builds a request struct from DataManager state and passes it with its packet type and
 * handler to SendAndWaitPacket. SendAndWaitPacket checks the access token, SendPacketToServer
 * builds and starts the HTTP request, and a coroutine waits for it, checks for transport failures
 * and hands the body to the handler; onSuccess runs only if the handler returns true. A second
 * path writes the packet to a local file first and deletes the file only once the send completes
 * without a failed state. HTTPRequest objects are pooled between an in-use list and an available
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using BestHTTP;

namespace DorteRia
{
    /// <summary>
    /// Requests are started but not awaited here; each call returns at once and coroutines on
    /// DorteRiaDK finish the work, so several sends from one caller may complete in any order.
    /// </summary>
    public class NetworkManager : Singleton<NetworkManager>
    {
        /// <summary>
        /// These categories form the first path segment of each endpoint in GetURI, for example
        /// "/shop/buy/life".
        /// </summary>
        public const string CATEGORY_AUTH = "auth";
        public const string CATEGORY_USER = "user";
        public const string CATEGORY_GAME = "game";
        public const string CATEGORY_SHOP = "shop";

        /// <summary>
        /// Each member except NONE maps to an endpoint path in GetURI; SendLocalPacket(string,
        /// object) also matches a file name against these member names.
        /// </summary>
        public enum E_Packet
        {
            NONE = 0,

            VERIFY,
            CONFIG,
            USER_NAME,
            FURNITURE_GET,
            FURNITURE_SET,
            USER_UPDATE,
            USER_GET,
            GAME_END,

            SHOP_INFO,
            SHOP_BUY_JEWEL,
            SHOP_BUY_LIFE,
            SHOP_BUY_MOVE,
            SHOP_BUY_ITEM,
            SHOP_BUY_BOOSTER,

            USER_BOOSTER_GET,
            USER_BOOSTER_SET,

            USER_INGAMEITEM_GET,
            USER_INGAMEITEM_SET
        }

        public delegate void DelegateOnSuccess();
        public delegate void DelegateOnFail();
        /// <summary>
        /// Returning true marks the reply as handled successfully and lets the waiting coroutine
        /// run onSuccess; returning false skips it, so the handler itself must deal with any
        /// failure.
        /// </summary>
        public delegate bool DelegateOnReceive(string strData_, E_Packet ePacket_, DelegateOnFail onFail_);

        /// <summary>
        /// Requests move from the in-use list to the available list when their wait coroutine
        /// resumes, and GetHttpRequest reuses the first available one before allocating a new
        /// request.
        /// </summary>
        private readonly List<HTTPRequest> _listAvailableRequest = new List<HTTPRequest>();
        private readonly List<HTTPRequest> _listUseRequest = new List<HTTPRequest>();

        /// <summary>
        /// Only the limits are named; other values are plain integers cast to this type by
        /// SendAndWaitPacket.
        /// </summary>
        private enum E_Network
        {
            MIN = int.MinValue,
            MAX = int.MaxValue
        }

        /// <summary>
        /// Counts sends made through SendAndWaitPacket, starting at int.MinValue so it can run
        /// through the full int range.
        /// </summary>
        private int _nNetworkLoading = (int)E_Network.MIN;

        /// <summary>
        /// Used to split a local packet path into folders and file name.
        /// </summary>
        static char _directorySeparatorChar = Path.DirectorySeparatorChar;

        #region SendAndWaitPacket
        /// <summary>
        /// Persists the packet through LocalPacketManager before any network check, so it is kept
        /// on disk even when offline; it is sent only if IRVManager reports a verified connection,
        /// and the file is removed after a non-failed reply.
        /// </summary>
        private void SendPacket<T>(T data_, E_Packet ePacket_) where T : struct
        {
            var filePath = Singleton<LocalPacketManager>.Instance.Write(data_, ePacket_.ToString());

            if ( SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.NetVerified )
            {
                string strData = JsonUtility.ToJson(data_);
                SendLocalPacket(filePath, strData, ePacket_);
            }
        }

        /// <summary>
        /// Serializes the struct with JsonUtility, so only fields JsonUtility can serialize reach
        /// the server.
        /// </summary>
        private void SendAndWaitPacket<T>(T data_, E_Packet ePacket_, DelegateOnReceive onReceive_, DelegateOnSuccess onSuccess_ = null, DelegateOnFail onFail_ = null) where T : struct
        {
            string strData = JsonUtility.ToJson(data_);
            SendAndWaitPacket(strData, ePacket_, onReceive_, onSuccess_, onFail_);
        }

        /// <summary>
        /// Packets that are not themselves access-token packets are sent only with a live token; if
        /// the token has expired, the whole call including callbacks is handed to AccessToken to
        /// save and resend, and nothing is sent here.
        /// </summary>
        public void SendAndWaitPacket(string strData_, E_Packet ePacket_, DelegateOnReceive onReceive_, DelegateOnSuccess onSuccess_ = null, DelegateOnFail onFail_ = null)
        {
            // -- access token 체크 -- //
            if( false == Singleton<AccessToken>.Instance.IsAccessTokenPacket(ePacket_) && Singleton<AccessToken>.Instance.IsExpire() )
            {
                Singleton<AccessToken>.Instance.SavePacketAndRequestAccesToken(strData_, ePacket_, onReceive_, onSuccess_, onFail_);

                return;
            }

            var request = SendPacketToServer(strData_, GetURI(ePacket_), ePacket_);
            if (null == request)
            {
                return;
            }

            // The counter value from before the increment is passed to the wait coroutine.
            E_Network eNetwork = (E_Network)_nNetworkLoading;
            ++_nNetworkLoading;

            // DorteRiaDK hosts the coroutine because this class is a plain singleton.
            SingletonForGameObject<DorteRiaDK>.Instance.StartCoroutine(WaitForResponseCoroutine(request, ePacket_, eNetwork, onReceive_, onSuccess_, onFail_));
        }

        /// <summary>
        /// Builds the full URL from GAME_SERVER_URL, or a default base when that variable is unset,
        /// followed by the packet's path; for a packet GetURI does not map, the path is empty and
        /// the base URL alone is used.
        /// </summary>
        HTTPRequest SendPacketToServer(string strData_, string strURI_, E_Packet ePacket_)
        {
            HTTPRequest request = GetHttpRequest(Utility.UseStringBuilder("{0}{1}", Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://star-trailer.example/v1", strURI_));
            _listUseRequest.Add(request);

            request.SetHeader("Content-Type", "application/json");

            // Access-token packets are sent without an Authorization header; every other packet
            // carries the current token.
            if (false == Singleton<AccessToken>.Instance.IsAccessTokenPacket(ePacket_))
            {
                request.AddHeader("Authorization", Singleton<AccessToken>.Instance.GetToken());
            }

            request.MethodType = HTTPMethods.Post;
            // Redirect and download counters are reset because the request may be a pooled object
            // left over from a previous send.
            request.IsRedirected = false;
            request.RedirectCount = 0;
            request.Downloaded = request.DownloadLength = 0;
            // The body is the JSON text encoded as UTF-8 bytes.
            request.RawData = Encoding.UTF8.GetBytes(strData_);
            request.Send();

            return request;
        }

        /// <summary>
        /// Waits for one request and turns its outcome into exactly one of these: ExecuteError, a
        /// call to onReceive_, or nothing further if onReceive_ reports failure.
        /// </summary>
        private IEnumerator WaitForResponseCoroutine(HTTPRequest request_, E_Packet ePacket_, E_Network eNetwork_, DelegateOnReceive onReceive_, DelegateOnSuccess onSuccess_, DelegateOnFail onFail_)
        {
            // BestHTTP requests can be yielded on, so the coroutine resumes once the request has
            // finished in any state.
            yield return request_;

            // The request is returned to the pool before its response is read.
            if (_listUseRequest.Contains(request_))
            {
                _listUseRequest.Remove(request_);
            }

            if (false == _listAvailableRequest.Contains(request_))
            {
                _listAvailableRequest.Add(request_);
            }

            string strData = string.Empty;

            // A failed state counts as an error here only when an exception is attached; a failed
            // state without one falls through to the response checks below.
            if (request_.State == HTTPRequestStates.ConnectionTimedOut ||
                request_.State == HTTPRequestStates.TimedOut ||
                request_.State == HTTPRequestStates.Aborted ||
                request_.State == HTTPRequestStates.Error)
            {
                if (null != request_.Exception)
                {
                    ExecuteError(ePacket_, -1, request_, onFail_);
                    yield break;
                }
            }

            // A missing response and an empty body are both reported with code -1.
            if (null == request_.Response)
            {
                ExecuteError(ePacket_, -1, request_, onFail_);
            }
            else
            {
                if (string.IsNullOrEmpty(request_.Response.DataAsText))
                {
                    ExecuteError(ePacket_, -1, request_, onFail_);
                }
                else
                {
                    // The handler receives onFail_ so it can report server-side errors found in
                    // the body.
                    if (onReceive_(request_.Response.DataAsText, ePacket_, onFail_))
                    {
                        if (null != onSuccess_)
                        {
                            onSuccess_();
                        }
                    }
                }
            }
        }
        #endregion
        #region SendLocalPacket
        /// <summary>
        /// Rebuilds the packet type from the file name: for a path ending in "USER_UPDATE.json",
        /// the last segment is "USER_UPDATE.json" and the part before the first dot, "USER_UPDATE",
        /// is converted to E_Packet.
        /// </summary>
        public void SendLocalPacket(string strPath_, object objData_)
        {
            string strData = JsonUtility.ToJson(objData_);
            string[] paths = strPath_.Split(_directorySeparatorChar);
            string fileName = paths[paths.Length - 1];
            string packetName = fileName.Split('.')[0];
            E_Packet type = E_Packet.NONE;
            // If the name matches no E_Packet member, nothing is sent and the file is left in
            // place.
            if (Utility.TryConvertEnumToEnum<E_Packet>(packetName, out type))
            {
                SendLocalPacket(strPath_, strData, type);
            }
        }

        /// <summary>
        /// Unlike SendAndWaitPacket, an expired token makes this return without sending or
        /// queueing, so the local file stays on disk for a later attempt.
        /// </summary>
        public void SendLocalPacket(string strPath_, string strData_, E_Packet ePacket_)
        {
            // -- access token 체크 -- //
            if (false == Singleton<AccessToken>.instance.IsAccessTokenPacket(ePacket_) && Singleton<AccessToken>.Instance.IsExpire())
            {
                return;
            }

            var request = SendPacketToServer(strData_, GetURI(ePacket_), ePacket_);
            if (null == request)
            {
                return;
            }

            // No reply handler is involved; the coroutine only decides whether the local copy can
            // be deleted.
            SingletonForGameObject<DorteRiaDK>.Instance.StartCoroutine(WaitForResponseByLocalDataSaveCoroutine(request, strPath_));
        }

        private IEnumerator WaitForResponseByLocalDataSaveCoroutine(HTTPRequest request_, string strPath_)
        {
            yield return request_;

            // Timeouts, aborts and errors keep the file, whatever the response body says; any
            // other final state deletes it.
            if (request_.State == HTTPRequestStates.ConnectionTimedOut ||
                request_.State == HTTPRequestStates.TimedOut ||
                request_.State == HTTPRequestStates.Aborted ||
                request_.State == HTTPRequestStates.Error)
            {
                yield break;
            }

            Singleton<LocalPacketManager>.Instance.Delete(strPath_);
        }
        #endregion

        #region Util
        /// <summary>
        /// A reused request is cleared before its Uri is replaced, so headers and data from its
        /// last use do not carry over.
        /// </summary>
        private HTTPRequest GetHttpRequest(string strURI_)
        {
            HTTPRequest request = null;
            if (_listAvailableRequest.Count > 0)
            {
                request = _listAvailableRequest[0];
                request.Clear();
                _listAvailableRequest.RemoveAt(0);
                request.Uri = new Uri(strURI_);
            }
            else
            {
                request = new HTTPRequest(new Uri(strURI_));
            }
            return request;
        }

        /// <summary>
        /// User-scoped paths embed GameConfig.CA_UID, so they are correct only after OnVerify has
        /// stored the uid; with a uid of 42, USER_GET becomes "/user/42" and USER_BOOSTER_SET
        /// becomes "/user/42/booster/update".
        /// </summary>
        private string GetURI(E_Packet ePacket_)
        {
            switch (ePacket_)
            {
                case E_Packet.VERIFY: return Utility.UseStringBuilder("/{0}/verify", CATEGORY_AUTH);

                // CONFIG is the one path built without a category constant.
                case E_Packet.CONFIG: return "/config";
                case E_Packet.USER_NAME: return Utility.UseStringBuilder("/{0}/{1}/nickname", CATEGORY_USER, GameConfig.CA_UID);
                case E_Packet.FURNITURE_SET: return Utility.UseStringBuilder("/{0}/{1}/furniture/batch", CATEGORY_USER, GameConfig.CA_UID);
                case E_Packet.FURNITURE_GET: return Utility.UseStringBuilder("/{0}/{1}/furniture", CATEGORY_USER, GameConfig.CA_UID);
                case E_Packet.USER_UPDATE: return Utility.UseStringBuilder("/{0}/{1}/update", CATEGORY_USER, GameConfig.CA_UID);
                case E_Packet.USER_GET: return Utility.UseStringBuilder("/{0}/{1}", CATEGORY_USER, GameConfig.CA_UID);
                case E_Packet.GAME_END: return Utility.UseStringBuilder("/{0}/end", CATEGORY_GAME);

                case E_Packet.SHOP_INFO: return Utility.UseStringBuilder("/{0}", CATEGORY_SHOP);
                case E_Packet.SHOP_BUY_JEWEL: return Utility.UseStringBuilder("/{0}/buy/jewel", CATEGORY_SHOP);
                case E_Packet.SHOP_BUY_LIFE: return Utility.UseStringBuilder("/{0}/buy/life", CATEGORY_SHOP);
                case E_Packet.SHOP_BUY_MOVE: return Utility.UseStringBuilder("/{0}/buy/move", CATEGORY_SHOP);
                case E_Packet.SHOP_BUY_ITEM: return Utility.UseStringBuilder("/{0}/buy/item", CATEGORY_SHOP);
                case E_Packet.SHOP_BUY_BOOSTER: return Utility.UseStringBuilder("/{0}/buy/booster", CATEGORY_SHOP);

                case E_Packet.USER_BOOSTER_GET: return Utility.UseStringBuilder("/{0}/{1}/booster", CATEGORY_USER, GameConfig.CA_UID);
                case E_Packet.USER_BOOSTER_SET: return Utility.UseStringBuilder("/{0}/{1}/booster/update", CATEGORY_USER, GameConfig.CA_UID);

                case E_Packet.USER_INGAMEITEM_GET: return Utility.UseStringBuilder("/{0}/{1}/item", CATEGORY_USER, GameConfig.CA_UID);
                case E_Packet.USER_INGAMEITEM_SET: return Utility.UseStringBuilder("/{0}/{1}/item/update", CATEGORY_USER, GameConfig.CA_UID);
            }

            // NONE and any value not listed above produce an empty path.
            return string.Empty;
        }

        /// <summary>
        /// For every listed packet, onFail_ runs only when a request is passed in, which is the
        /// case for transport failures from the wait coroutine; CheckError passes null, so server
        /// error codes reach this branch without calling onFail_.
        /// </summary>
        private void ExecuteError(E_Packet ePacket_, int nErrorCode_, HTTPRequest request_, DelegateOnFail onFail_)
        {
            if (ePacket_ == E_Packet.VERIFY ||
                ePacket_ == E_Packet.CONFIG ||

                ePacket_ == E_Packet.USER_NAME ||

                ePacket_ == E_Packet.FURNITURE_GET ||
                ePacket_ == E_Packet.FURNITURE_SET ||

                ePacket_ == E_Packet.USER_UPDATE ||
                ePacket_ == E_Packet.USER_GET ||
                ePacket_ == E_Packet.GAME_END ||

                ePacket_ == E_Packet.SHOP_INFO ||
                ePacket_ == E_Packet.SHOP_BUY_JEWEL ||
                ePacket_ == E_Packet.SHOP_BUY_LIFE ||
                ePacket_ == E_Packet.SHOP_BUY_MOVE ||
                ePacket_ == E_Packet.SHOP_BUY_ITEM ||
                ePacket_ == E_Packet.SHOP_BUY_BOOSTER ||

                ePacket_ == E_Packet.USER_BOOSTER_GET ||
                ePacket_ == E_Packet.USER_BOOSTER_SET ||
                ePacket_ == E_Packet.USER_INGAMEITEM_GET ||
                ePacket_ == E_Packet.USER_INGAMEITEM_SET
              )
            {
                // Because this check skips onFail_ for server errors, handlers such as OnVerify,
                // OnUserGet and OnShopInfo call ExecuteOnFail themselves after CheckError.
                if (null != request_)
                {
                    ExecuteOnFail(onFail_);
                }
            }
            else
            {
                // For other packet types the request state and localized string row 130000 are
                // shown in a common popup, and onFail_ runs when that popup's callback fires.
                string timeout = Utility.UseStringBuilder("{0}\n{1}", request_.State, SingletonForGameObject<TableManager>.Instance.GetstringtableRow(130000).GetLocalString());
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupCommon>(E_Resource.PopupCommon).SetType(timeout
                    , () =>
                    {
                        if (null != onFail_)
                        {
                            onFail_();
                        }
                    });
            }
        }

        /// <summary>
        /// Any error code above zero counts as a server error: error 3 returns true, while 0 or a
        /// negative value returns false and the handler carries on.
        /// </summary>
        private bool CheckError(int nErrorCode_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            if (nErrorCode_ > 0)
            {
                ExecuteError(ePacket_, nErrorCode_, null, onFail_);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The server can report a timeout in the message field with no error code; only this
        /// exact, case-sensitive text is matched.
        /// </summary>
        private bool CheckTimeOut(string message)
        {
            return null != message && message.Equals("Endpoint request timed out");
        }
        #endregion

        #region verify

        /// <summary>
        /// Builds the login request from fixed platform fields and the given Facebook, device and
        /// advertising ids, with verify_id left empty.
        /// </summary>
        public void Verify(string fb_id, string device_id, string ad_id, DelegateOnSuccess onSuccess_ = null, DelegateOnFail onFail_ = null)
        {
            VerifyReq reqData = new VerifyReq();
            reqData.device = "android";

            reqData.verify_type = "google";
            reqData.verify_id = string.Empty;
            reqData.facebook_id = fb_id;
            reqData.device_id = device_id;
            reqData.ad_id = ad_id;

            reqData.app_ver = "1.3.15";
            SendAndWaitPacket(reqData, E_Packet.VERIFY, OnVerify, onSuccess_, onFail_);
        }

        /// <summary>
        /// On success this stores the access token and the uid; later user-scoped URIs depend on
        /// the uid set here.
        /// </summary>
        bool OnVerify(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            VerifyRes resData = JsonUtility.FromJson<VerifyRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);
            // CheckError does not call onFail_ for this packet, so it is called here.
            if (true == isError)
            {
                ExecuteOnFail(onFail_);
                return false;
            }

            // The uid is written to AuthManager, GameConfig and PlayerPrefs under "cauid", so the
            // current session and later launches see the same id.
            Singleton<AccessToken>.Instance.SetData(resData.access_token);
            SingletonForGameObject<AuthManager>.Instance.setCAID(resData.uid);
            GameConfig.CA_UID = resData.uid;
            PlayerPrefs.SetInt("cauid", resData.uid);

            // Only a newmember value of exactly 1 marks a new member; any other value clears the
            // flag.
            GameConfig.IS_NEWMEMBER = resData.newmember == 1;

            return true;
        }
        /// <summary>
        /// Posts an empty ConfigReq body to the verify endpoint, with OnVerify as handler and no
        /// callbacks.
        /// </summary>
        public void Verify_Wrong()
        {
            SendAndWaitPacket(new ConfigReq(), E_Packet.VERIFY, OnVerify);
        }
        /// <summary>
        /// Runs the fail callback when one is given; a null callback is ignored.
        /// </summary>
        void ExecuteOnFail(DelegateOnFail onFail_)
        {
            if (null != onFail_)
            {
                onFail_();
            }
        }

        #endregion

        #region config
        /// <summary>
        /// Sends a fixed device name and client version number to fetch server configuration.
        /// </summary>
        public void Config(DelegateOnSuccess onSuccess_ = null, DelegateOnFail onFail_ = null)
        {
            ConfigReq reqData = new ConfigReq();
            reqData.device = "android";
            reqData.version = 31;
            SendAndWaitPacket(reqData, E_Packet.CONFIG, OnConfig, onSuccess_, onFail_);
        }

        /// <summary>
        /// Both outcomes go to Loader: the raw error code on failure and the config object on
        /// success; onFail_ is not called here.
        /// </summary>
        private bool OnConfig(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            ConfigRes resData = JsonUtility.FromJson<ConfigRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);
            if (true == isError)
            {
                SingletonForGameObject<Loader>.Instance.OnConfigFail(resData.error);
                return false;
            }

            SingletonForGameObject<Loader>.Instance.OnConfigSuccess(resData.config);

            return true;
        }
        #endregion

        #region nickname
        /// <summary>
        /// No success or fail callbacks are passed, so the caller gets no notice of the outcome.
        /// </summary>
        public void NickName(string name_)
        {

            NicknameReq reqData = new NicknameReq();
            reqData.nickname = name_;
            SendAndWaitPacket(reqData, E_Packet.USER_NAME, OnNickNaming);
        }

        bool OnNickNaming(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            NicknameRes resData = JsonUtility.FromJson<NicknameRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);
            if (true == isError)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region furniture

        /// <summary>
        /// Sends the changed furniture for one episode along with the current coin count; the true
        /// argument is passed through to the data layer, and if it yields an empty array nothing is
        /// sent.
        /// </summary>
        public void FurnitureSet(int episodeID_)
        {
            var furnitureParams = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetTrailerUserDataParam(episodeID_, true);
            if (furnitureParams.Length == 0)
            {
                return;
            }

            FurnitureSetReq reqData = new FurnitureSetReq();
            reqData.coin = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.coin;
            reqData.furniture = furnitureParams;
            SendAndWaitPacket(reqData, E_Packet.FURNITURE_SET, OnFurnitureSet);
        }

        /// <summary>
        /// Same as FurnitureSet but gathers furniture across all episodes; it also sends nothing
        /// when the array is empty.
        /// </summary>
        public void FurnitureAllSet()
        {
            var furnitureParams = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetAllTrailerUserParamArray(true);
            if (furnitureParams.Length == 0)
            {
                return;
            }

            FurnitureSetReq reqData = new FurnitureSetReq();
            reqData.coin = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.coin;
            reqData.furniture = furnitureParams;
            SendAndWaitPacket(reqData, E_Packet.FURNITURE_SET, OnFurnitureSet);
        }

        /// <summary>
        /// On success the furniture returned by the server is saved back through trailerUserData.
        /// </summary>
        bool OnFurnitureSet(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            FurnitureSetRes resData = JsonUtility.FromJson<FurnitureSetRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);
            if ( true == isError )
            {
                return false;
            }

            SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.SaveServerDataPoint(resData.furniture);

            return true;
        }
        #endregion

        #region user update

        /// <summary>
        /// Pushes the local coin, level (gid), jewel (credit) and the count of the unlimited-life
        /// item to the server.
        /// </summary>
        public void UserUpdate()
        {
            var userData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            var lifeItem = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(ItemDefinition.ITEM_IDX_UNLIMITED_LIFE);
            UserUpdateReq reqData = new UserUpdateReq();
            reqData.coin = userData.coin;
            reqData.level = userData.gid;
            reqData.jewel = userData.credit;
            reqData.life_time = lifeItem.item_cnt;
            SendAndWaitPacket(reqData, E_Packet.USER_UPDATE, OnUserUpdate);
        }

        /// <summary>
        /// The body is checked only for an error code; no local data changes on success.
        /// </summary>
        bool OnUserUpdate(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            UserUpdateRes reqData = JsonUtility.FromJson<UserUpdateRes>(strData_);
            bool isError = CheckError(reqData.error, ePacket_, onFail_);

            // level, credit, move, coin, life_time
            // 이건 원래 결과 처리를 할 필요가 없다, 단순 업데이트 용임
            return !isError;
        }
        #endregion

        #region user get
        /// <summary>
        /// Fetches the server's copy of the user record; callbacks are passed through, unlike the
        /// plain update calls.
        /// </summary>
        public void UserGet(DelegateOnSuccess onSuccess_ = null, DelegateOnFail onFail_ = null)
        {
            SendAndWaitPacket(new UserGetReq(), E_Packet.USER_GET, OnUserGet, onSuccess_, onFail_);
        }

        bool OnUserGet(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            UserGetRes resData = JsonUtility.FromJson<UserGetRes>(strData_);
            // Either an error code above zero or the timeout message counts as failure.
            bool isError = CheckError(resData.error, ePacket_, onFail_) || CheckTimeOut(resData.message);
            if (true == isError)
            {
                ExecuteOnFail(onFail_);
                return false;
            }
            else
            {
                // The whole response is stored on DataSyncManager for comparison or merging
                // elsewhere.
                SingletonForGameObject<DataSyncManager>.Instance.userServerData = resData;
            }

            return !isError;
        }
        #endregion
        #region game end
        /// <summary>
        /// Reports the end of a level with the remaining moves and current currencies; success is
        /// always sent as true.
        /// </summary>
        public void GameEnd(int leftMove_)
        {
            var userData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            var lifeItem = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(ItemDefinition.ITEM_IDX_UNLIMITED_LIFE);
            GameEndReq reqData = new GameEndReq();
            reqData.uid = userData.ca_uid;
            reqData.level = userData.gid;
            reqData.coin = userData.coin;
            reqData.jewel = userData.credit;
            reqData.move = leftMove_;
            reqData.success = true;
            reqData.life_time = lifeItem.item_cnt;

            // Item and booster arrays are attached only when non-empty; otherwise those fields are
            // left as the new request struct has them.
            var itemParams = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetIngameItemSpecArray();
            if ( itemParams.Length > 0 )
            {
                reqData.item = itemParams;
            }

            var boosterParams = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetBoosterSpecArray();
            if ( boosterParams.Length > 0 )
            {
                reqData.booster = boosterParams;
            }

            SendAndWaitPacket(reqData, E_Packet.GAME_END, OnGameEnd);
        }

        /// <summary>
        /// On success the server's item and booster counts replace the local ones.
        /// </summary>
        bool OnGameEnd(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            GameEndRes resData = JsonUtility.FromJson<GameEndRes>(strData_);
            bool bError = CheckError(resData.error, ePacket_, onFail_);
            if (true == bError)
            {
                return false;
            }

            SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.SaveServerItemCount(resData.item, resData.booster);

            return !bError;
        }
        #endregion

        #region shop info
        /// <summary>
        /// Fetches the jewel shop product list; callbacks are passed through so the caller can wait
        /// for the products.
        /// </summary>
        public void ShopInfo(DelegateOnSuccess onSuccess_ = null, DelegateOnFail onFail_ = null)
        {
            SendAndWaitPacket(new ShopInfoReq(), E_Packet.SHOP_INFO, OnShopInfo, onSuccess_, onFail_);
        }

        bool OnShopInfo(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            ShopInfoRes resData = JsonUtility.FromJson<ShopInfoRes>(strData_);
            // As in OnUserGet, the timeout message counts as an error alongside error codes.
            bool isError = CheckError(resData.error, ePacket_, onFail_) || CheckTimeOut(resData.message);

            if (true == isError)
            {
                ExecuteOnFail(onFail_);
                return false;
            }
            else
            {
                // Products are parsed into jewelShopSpecData only when no error was found.
                SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.ParseProduct(resData);
            }

            return !isError;
        }
        #endregion

        #region shop buy jewel
        /// <summary>
        /// Sends store purchase data for server verification together with a snapshot of
        /// currencies, level, items and boosters; strProductID is not part of the request.
        /// </summary>
        public void ShopJewel(string strProductID, string signature_, string purchaseData_, int id)
        {
            var userData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            ShopJewelReq reqData = new ShopJewelReq();
            reqData.uid = userData.ca_uid;
            reqData.id = id;
            reqData.signature = signature_;
            reqData.purchase = purchaseData_;
            reqData.jewel = userData.credit;
            reqData.coin = userData.coin;
            reqData.level = userData.gid;

            var itemParams = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetIngameItemSpecArray();
            if (itemParams.Length > 0)
            {
                reqData.item = itemParams;
            }

            var boosterParams = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetBoosterSpecArray();
            if (boosterParams.Length > 0)
            {
                reqData.booster = boosterParams;
            }

            SendAndWaitPacket(reqData, E_Packet.SHOP_BUY_JEWEL, OnShopJewel);
        }

        /// <summary>
        /// The product is identified by the id echoed back in the response, not by anything kept on
        /// the client.
        /// </summary>
        bool OnShopJewel(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            ShopJewelRes resData = JsonUtility.FromJson<ShopJewelRes>(strData_);
            bool bError = CheckError(resData.error, ePacket_, onFail_);
            if (true == bError)
            {
                // A server error shows the network-disconnected popup and returns false, so no
                // jewels are granted and the purchase is not reported as verified.
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupNetworkDisconnected>(E_Resource.PopupNetworkDisconnected).Set(null);
                return !bError;
            }

            JewelShopSpec productSpec = SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.GetProductSpecByID(resData.id);
            
            string strProductID = productSpec.product_id;

            // The balance before the grant is kept for the analytics event below.
            var originJewel = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.credit;
            
            SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.EarnJewel(productSpec.jewel_amount, true);
            SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.UpdatePayInfo(resData.user.pay_total, resData.user.pay_cnt, resData.user.pay_date);

            SingletonForGameObject<LobbyUIManager>.Instance.OnConsumeJewel();
            // The purchaser is told verification finished for the product id from the spec table.
            SingletonForGameObject<InAppPurchaser>.Instance.ServerVerificationComplete(strProductID);

            SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.SaveServerItemCount(resData.item, resData.booster);
            SingletonForGameObject<AppEventManager>.Instance.JewelEarned(productSpec.jewel_amount, originJewel, "Purchased with Real Money");

            return !bError;
        }
        #endregion

        #region shop buy life
        /// <summary>
        /// Sends the item idx with the current jewel count; the response is checked only for an
        /// error code.
        /// </summary>
        public void ShopLife(int idx_)
        {
            var userData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            ShopLifeReq reqData = new ShopLifeReq();
            reqData.idx = idx_;
            reqData.jewel = userData.credit;
            reqData.uid = userData.ca_uid;
            SendAndWaitPacket(reqData, E_Packet.SHOP_BUY_LIFE, OnShopLife);
        }

        bool OnShopLife(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            ShopLifeRes resData = JsonUtility.FromJson<ShopLifeRes>(strData_);
            bool bError = CheckError(resData.error, ePacket_, onFail_);

            return !bError;
        }
        #endregion

        #region shop buy move
        /// <summary>
        /// The request carries only jewel and uid; the response is checked only for an error code.
        /// </summary>
        public void ShopMove(int idx_ = ItemDefinition.ITEM_IDX_FIVE_MOVE)
        {
            var userData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            ShopMoveReq reqData = new ShopMoveReq();
            reqData.jewel = userData.credit;
            reqData.uid = userData.ca_uid;
            SendAndWaitPacket(reqData, E_Packet.SHOP_BUY_MOVE, OnShopMove);
        }

        bool OnShopMove(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            ShopMoveRes resData = JsonUtility.FromJson<ShopMoveRes>(strData_);
            bool bError = CheckError(resData.error, ePacket_, onFail_);

            return !bError;
        }
        #endregion

        #region item
        /// <summary>
        /// The client sends its current count for the item and its jewel balance.
        /// </summary>
        public void ShopItem(int itemIDX_)
        {
            var userData    = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            var itemData    = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(itemIDX_);
            ShopItemReq reqData = new ShopItemReq();
            reqData.uid     = userData.ca_uid;
            reqData.item_id = itemIDX_;
            reqData.cnt     = itemData.item_cnt;
            reqData.jewel   = userData.credit;
            SendAndWaitPacket(reqData, E_Packet.SHOP_BUY_ITEM, OnShopItem);
        }

        bool OnShopItem(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            ShopItemRes resData = JsonUtility.FromJson<ShopItemRes>(strData_);
            bool bError = CheckError(resData.error, ePacket_, onFail_);
            // On success the count the server returns for the item overwrites the local count.
            if (false == bError)
            {
                SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(resData.item.item_id).SetServerDataPoint(resData.item.cnt);
            }

            return !bError;
        }
        #endregion

        #region booster
        /// <summary>
        /// Mirrors ShopItem for boosters, sending the current booster count and jewel balance.
        /// </summary>
        public void ShopBooster(int boosterIDX_)
        {
            var userData        = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            var itemData        = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(boosterIDX_);
            ShopBoosterReq reqData = new ShopBoosterReq();
            reqData.uid         = userData.ca_uid;
            reqData.booster_id  = boosterIDX_;
            reqData.cnt         = itemData.item_cnt;
            reqData.jewel       = userData.credit;
            SendAndWaitPacket(reqData, E_Packet.SHOP_BUY_BOOSTER, OnShopBooster);
        }

        bool OnShopBooster(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            ShopBoosterRes resData = JsonUtility.FromJson<ShopBoosterRes>(strData_);
            bool bError = CheckError(resData.error, ePacket_, onFail_);
            if (false == bError)
            {
                SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(resData.booster.booster_id).SetServerDataPoint(resData.booster.cnt);
            }

            return !bError;
        }
        #endregion

        #region multiuser booster get
        /// <summary>
        /// The response is checked only for an error code; no local data is updated.
        /// </summary>
        public void UserBoosterGet()
        {
            SendAndWaitPacket(new UserBoosterGetReq(), E_Packet.USER_BOOSTER_GET, OnUserBoosterGet);
        }

        bool OnUserBoosterGet(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            UserBoosterGetRes resData = JsonUtility.FromJson<UserBoosterGetRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);

            return !isError;
        }
        #endregion

        #region multiuser booster set
        /// <summary>
        /// Nothing is sent when the default booster array is empty; the request itself is built
        /// from the array returned for the false argument.
        /// </summary>
        public void UserBoosterSet()
        {
            var params_ = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetBoosterSpecArray();
            if ( 0 == params_.Length )
            {
                return;
            }

            UserBoosterSetReq reqData = new UserBoosterSetReq();
            reqData.booster = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetBoosterSpecArray(false);
            SendAndWaitPacket(reqData, E_Packet.USER_BOOSTER_SET, OnUserBoosterSet);
        }

        bool OnUserBoosterSet(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            UserBoosterSetRes resData = JsonUtility.FromJson<UserBoosterSetRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);

            return !isError;
        }

        #endregion

        #region multiuser ingameitem get
        /// <summary>
        /// On success the server's in-game item counts replace the local ones, with null passed for
        /// boosters.
        /// </summary>
        public void UserIngameItemGet()
        {
            SendAndWaitPacket(new UserIngameItemGetReq(), E_Packet.USER_INGAMEITEM_GET, OnUserIngameItemGet);
        }

        bool OnUserIngameItemGet(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            UserIngameItemGetRes resData = JsonUtility.FromJson<UserIngameItemGetRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);
            if (false == isError)
            {
                SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.SaveServerItemCount(resData.item, null);
            }

            return !isError;
        }
        #endregion


        #region multiuser ingameitem set
        /// <summary>
        /// Sends local in-game item counts and skips the call when there are none.
        /// </summary>
        public void UserIngameItemSet()
        {
            var params_ = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetIngameItemSpecArray();
            if ( 0 == params_.Length )
            {
                return;
            }

            UserIngameItemSetReq reqData = new UserIngameItemSetReq();
            reqData.item = params_;
            SendAndWaitPacket(reqData, E_Packet.USER_INGAMEITEM_SET, OnUserIngameItemSet);
        }

        /// <summary>
        /// The response is parsed with the get-response type and applied the same way as in
        /// OnUserIngameItemGet.
        /// </summary>
        bool OnUserIngameItemSet(string strData_, E_Packet ePacket_, DelegateOnFail onFail_)
        {
            UserIngameItemGetRes resData = JsonUtility.FromJson<UserIngameItemGetRes>(strData_);
            bool isError = CheckError(resData.error, ePacket_, onFail_);
            if (false == isError)
            {
                SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.SaveServerItemCount(resData.item, null);
            }

            return !isError;
        }
        #endregion
        /// <summary>
        /// Routes a purchase by item group: 1 to ShopItem, 2 to ShopBooster, 5 to ShopLife and 4 to
        /// ShopMove; for any other group no purchase request is sent.
        /// </summary>
        public void ShopHardCurrencyItem(int idx_)
        {
            int groupID = ItemDefinition.GetGroupIDByItemIDX(idx_);
            switch ( groupID )
            {
                case 1: 
                    ShopItem(idx_);
                    break;
                case 2: 
                    ShopBooster(idx_);
                    break;
                case 5: 
                    ShopLife(idx_);
                    break;
                case 4: 
                    ShopMove(idx_);
                    break;

            }
            var userData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            // UserUpdate and FurnitureAllSet are started right after the purchase request, without
            // waiting for its reply, so they carry the local values from before the server
            // answers.
            UserUpdate();
            FurnitureAllSet();
        }
    }
}
