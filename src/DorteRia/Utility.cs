/*
 * Static helpers: formatting into one reused StringBuilder, enum parsing, the device id and an
 * in-place list shuffle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DorteRia
{
	public static class Utility
	{
		private static StringBuilder _sb = new StringBuilder();

		public static string UseStringBuilder(string strFormat_, params object[] args_)
		{
			_sb.Length = 0;
			_sb.AppendFormat(strFormat_, args_);
			return _sb.ToString();
		}

		public static bool TryConvertEnumToEnum<T>(string strValue_, out T eValue_) where T : struct
		{
			return Enum.TryParse<T>(strValue_, out eValue_);
		}

		public static string GetDeviceID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public static void ShuffleList<T>(this List<T> list_)
		{
			// Fisher–Yates shuffle: each slot, from the end, swaps with a random slot at or before
			// it. The integer Range excludes its maximum, hence i + 1. Lists of 0 or 1 items stay
			// as they are.
			for (int i = list_.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = list_[i];
				list_[i] = list_[j];
				list_[j] = temp;
			}
		}
	}
}
