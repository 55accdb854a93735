/*
 * Holds shared helpers. They zero-pad integers, format minutes and seconds, and compute
 * whole-second Unix timestamps from DateTime.UtcNow against epochStart. Read-only vectors, colors,
 * side lists, strings and resource paths are also shared from here.
 */
using System;
using System.Text;
using UnityEngine;

namespace DorteRia {

    /// <summary>
    /// 유틸리티 클래스.
    /// </summary>
    public static class Utils {
        /// <summary>
        /// Pads to three digits: 7 becomes "007" and 42 becomes "042". Values from 100 up are
        /// returned unchanged, so 1234 stays "1234".
        /// </summary>
        public static string GetIntFormatToThreeDigitString(int value)
        {
            if (value < 10)
            {
                return "00" + value;
            }
            else if (value < 100)
            {
                return "0" + value.ToString();
            }
            else if (value < 1000)
            {
                return value.ToString();
            }
            else
            {
                return value.ToString();
            }
        }

        public static string parseMinSec(int sec_, bool useTwoDigitMin_ = true)
        {
            // Integer division already truncates, so 125 seconds gives min 2 and s 5, formatted as
            // "02:05", or "2:05" when useTwoDigitMin_ is false.
            int min = (int)Mathf.Floor(sec_ / 60);
            int s = (int)(sec_ % 60);

            return (useTwoDigitMin_ ? makeTwoDigit(min) : min.ToString()) + ":" + makeTwoDigit(s);
        }

        public static string makeTwoDigit(int number_)
        {
            // Prefixes a zero below 10, so 7 gives "07" and 12 gives "12".
            return (number_ > 9) ? Mathf.Floor(number_).ToString() : "0" + Mathf.Floor(number_).ToString();
        }

        /// <summary>
        /// UTC 기준 1970년 1월 1일 부터 지금까지의 "초" 단위 상대값
        /// </summary>
        public static int GetCurrentTimeSecondFromEpoch()
        {
            DateTime currentTime = System.DateTime.UtcNow;
            // The int cast truncates any fraction of a second toward zero.
            int second_ = (int)(currentTime - epochStart).TotalSeconds;
            return second_;
        }

        /// <summary>
        /// 지금부터 targetsecond_ 시각까지 남은 "초" 단위 값
        /// </summary>
        public static int GetTimeSecondGapFromNow(int targetsecond_)
        {
            // The result turns negative once the target time has passed, so a target 30 seconds
            // ago yields -30.
            return (targetsecond_ - GetCurrentTimeSecondFromEpoch());
        }

        /// <summary>
        /// UTC 기준 1970년 1월 1일 부터 지금으로 부터 delaySecond_ 후의 "초" 단위 시각
        /// </summary>
        public static int GetTargetTimeSecondFromEpoch(int delaySecond_)
        {
            // The delay is added before measuring, so a delay of 60 gives the current epoch second
            // plus 60.
            DateTime currentTime = System.DateTime.UtcNow.AddSeconds(delaySecond_);
            int second_ = (int)(currentTime - epochStart).TotalSeconds;
            return second_;
        }

        // BASIC CONSTANTS
        public static readonly Vector3 v3One = new Vector3(1, 1, 1);
        public static readonly Vector3 v3Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 v3Up = new Vector3(0, 1, 0);
        public static readonly Vector3 v3Right = new Vector3(1, 0, 0);
        public static readonly Vector3 v3Depth = new Vector3(0, 0, 1);
        public static readonly Vector3 v3Plane = new Vector3(1, 1, 0);

        public static readonly Vector2 v2Zero = new Vector2(0, 0);
        public static readonly Vector2 v2Right = new Vector2(1, 0);

        public static readonly Quaternion defaultRotation = Quaternion.identity;


        public static readonly Vector2 v2Up = new Vector2(0, 1);

        public static readonly Color cClear = new Color(0, 0, 0, 0);

        public static readonly Color cWhite = new Color(1, 1, 1, 1);

        /// <summary>
        /// Lists all eight directions, with the four straight ones first and then the diagonals;
        /// straightSides holds just the first four in the same order.
        /// </summary>
        public static readonly Side[] allSides = { Side.Right, Side.Left, Side.Top, Side.Bottom , Side.RightTop, Side.RightBottom, Side.LeftTop, Side.LeftBottom};
        public static readonly Side[] straightSides = { Side.Right, Side.Left, Side.Top, Side.Bottom };


        public static readonly string strPercent = "%";
        public static readonly string strSlash = "/";

        public static readonly string pathTaskIcon = "UI/TaskIcon/";

        public static readonly string pathClearCondition = "UI/ClearCondition/";

        /// <summary>
        /// 기본 시작 시간.
        /// 1970/1/1일 부터 시작한 초단위
        /// </summary>
        public static readonly DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        private static readonly StringBuilder tempStringBuilder = new StringBuilder();

        /// <summary>
        /// A composite format that groups thousands with no decimals, so 1234567 renders as
        /// "1,234,567" under a culture that uses commas.
        /// </summary>
        private static readonly string strCurrencyHeader = "{0:#,0}";
    }
}
