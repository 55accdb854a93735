/*
 * Maps server and client error codes to short English messages for logging. HTTP-style codes 401
 * and 500 sit beside application codes from 1001 upward, and GetErrorMsg formats any int, known or
 * not, into one tagged string.
 */
using UnityEngine;

namespace DorteRia
{
    public class ErrorDefinition : MonoBehaviour
    {
        //common
        public const int ERROR_WRONG_ACCESS_TOKEN = 401; // 잘못된 액세스 토큰
        public const int ERROR_SERVER_ERROR = 500; // 서버 오류
        public const int ERROR_WRONG_PARAMS = 1001; // 잘못된 파라미터 전송
        //user
        public const int ERROR_WRONG_USER = 1002;
        public const int ERROR_NO_USERDATA = 1003;
        public const int ERROR_LOCAL_JEWEL_HACK_SUSPECT = 1004;
        public const int ERROR_USER_UPDATE_DENY = 1005;

        /// 상태별 오류 메시지를 반환합니다.
        /// <param name="errorCode_">오류코드에 해당하는 에러메시지를 반환합니다.</param>
        public static string GetErrorMsg(int errorCode_)
        {
            string strMsg = string.Empty;

            // Each known constant selects one message; any other code, such as 404, falls through
            // to the default.
            switch (errorCode_)
            {
                case ERROR_WRONG_ACCESS_TOKEN:
                    strMsg = "wrong access token";
                    break;

                case ERROR_SERVER_ERROR:
                    strMsg = "server error";
                    break;

                case ERROR_WRONG_PARAMS:
                    strMsg = "wrong parameters";
                    break;

                case ERROR_WRONG_USER:
                    strMsg = "different user uid";
                    break;

                case ERROR_NO_USERDATA:
                    strMsg = "have no user data";
                    break;

                case ERROR_LOCAL_JEWEL_HACK_SUSPECT:
                    strMsg = "local has more amount of jewel than server";
                    break;

                case ERROR_USER_UPDATE_DENY:
                    strMsg = "user data update is denied because gid is no changed.";
                    break;

                default:
                    strMsg = "unregistered error";
                    break;
            }

            // The result always has this shape, e.g. 1003 gives "***[errorCode 1003] have no user
            // data".
            return Utility.UseStringBuilder("***[errorCode {0}] {1}", errorCode_, strMsg);
        }
    }
}
