/*
 * Holds a bearer token with its issue and expiry times, and queues outgoing packets while a new
 * token is fetched. SavePacketAndRequestAccesToken adds a WaitPacketItem and starts one Verify
 * call through NetworkManager unless one is already in flight. OnSuccess resends the queue through
 * SendAndWaitPacket, OnFail runs each queued failure callback, and both then empty the queue.
 * SetData reads iat and exp from the token payload, and IsExpire checks them against the time
 * elapsed since that call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DorteRia
{
    public class AccessToken : Singleton<AccessToken>
    {
        /// <summary>
        /// Issue and expiry times copied from the token payload by SetData; IsExpire compares them
        /// in the same units as elapsed seconds.
        /// </summary>
        public int iat;
        public int exp;

        private string _strToken;
        /// <summary>
        /// Time.realtimeSinceStartup when SetData stored the token, used to advance iat by the time
        /// passed since then.
        /// </summary>
        private float _nTokenSaveSeconds;

        private List<WaitPacketItem> _listWaitPacketItem;
        /// <summary>
        /// True while a Verify request is outstanding; further calls only enqueue and wait for that
        /// request's callbacks.
        /// </summary>
        private bool _bLoading;

        public AccessToken()
        {
            _listWaitPacketItem = new List<WaitPacketItem>();
            _bLoading = false;
        }

        public bool IsAccessTokenPacket(NetworkManager.E_Packet ePacket_)
        {
            return ePacket_ == NetworkManager.E_Packet.VERIFY || ePacket_ == NetworkManager.E_Packet.CONFIG;
        }

        public bool IsExpire()
        {
            if (string.IsNullOrEmpty(GetToken()))
            {
                return true;
            }

            // Example: iat 1000, exp 4600 and 3601 s since the save give 4601 > 4600, so the token
            // counts as expired.
            return iat + (Time.realtimeSinceStartup - _nTokenSaveSeconds) > exp;
        }

        public string GetToken()
        {
            return _strToken;
        }


        public void SavePacketAndRequestAccesToken(string strData_, NetworkManager.E_Packet ePacket_, NetworkManager.DelegateOnReceive onReceive_, NetworkManager.DelegateOnSuccess onSuccess_ = null, NetworkManager.DelegateOnFail onFail_ = null)
        {
            WaitPacketItem item = new WaitPacketItem();
            item.data = strData_;
            item.ePacket = ePacket_;
            item.onReceive = onReceive_;
            item.onSuccess = onSuccess_;
            item.onFail = onFail_;

            _listWaitPacketItem.Add(item);

            if (_bLoading == true)
            {
                return;
            }

            _bLoading = true;
            // Device id and ADID are sent either way; the Facebook user id is used only when
            // logged in with a current token, otherwise "0".
            string strADID = PlayerPrefs.GetString("ADID", string.Empty);
            if (Facebook.Unity.FB.IsLoggedIn == true && Facebook.Unity.AccessToken.CurrentAccessToken != null)
            {
                string uid = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
                Singleton<NetworkManager>.Instance.Verify(uid, Utility.GetDeviceID(), strADID, OnSuccess, OnFail);
            }
            else
            {
                Singleton<NetworkManager>.Instance.Verify("0", Utility.GetDeviceID(), strADID, OnSuccess, OnFail);
            }
        }

        void OnSuccess()
        {
            int n = _listWaitPacketItem.Count;
            // The count is read once, so only items already queued when the callback fires are
            // visited.
            for (var i = 0; i < n; i++)
            {
                var waitItem = _listWaitPacketItem[i];
                if (waitItem.onReceive != null)
                    Singleton<NetworkManager>.Instance.SendAndWaitPacket(waitItem.data, waitItem.ePacket, waitItem.onReceive, waitItem.onSuccess, waitItem.onFail);
            }

            OnCommon();
        }

        void OnFail()
        {
            int n = _listWaitPacketItem.Count;
            for (var i = 0; i < n; i++)
            {
                var waitItem = _listWaitPacketItem[i];
                if (waitItem.onFail != null)
                    waitItem.onFail();
            }

            OnCommon();
        }

        void OnCommon()
        {
            _bLoading = false;
            _listWaitPacketItem.Clear();
        }


        public void SetData(string str_)
        {
            string[] tokens = str_.Split('.');
            string str_payload = tokens[1].Replace('-', '+').Replace('_', '/');
            // Restores the base64 padding that base64url drops: a 10-character payload gives 4 - 2
            // = 2 and gets "==", while a length divisible by 4 gives 4, reset to 0.
            int mod = 4 - (str_payload.Length % 4);

            if (mod == 4)
            {
                mod = 0;
            }

            string postFix = string.Empty;

            for (int i = 0; i < mod; ++i)
            {
                postFix = Utility.UseStringBuilder("{0}=", postFix);
            }

            str_payload = Utility.UseStringBuilder("{0}{1}", str_payload, postFix);

            byte[] reqByteArray = Convert.FromBase64String(str_payload);
            string data2 = System.Text.Encoding.UTF8.GetString(reqByteArray);
            // JsonUtility builds a temporary AccessToken only to read iat and exp, which are
            // copied onto this instance below.
            var accessToken = JsonUtility.FromJson<AccessToken>(data2);

            _strToken = Utility.UseStringBuilder("Bearer {0}", str_);
            _nTokenSaveSeconds = Time.realtimeSinceStartup;
            iat = accessToken.iat;
            exp = accessToken.exp;
        }
    }
}
