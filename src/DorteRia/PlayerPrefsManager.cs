using UnityEngine;

namespace DorteRia
{
	public static class PlayerPrefsManager
	{
		// keys are kept as the game names them; the uid only names the owner of the saved data
		public static void SetUID(string strUID_)
		{
		}

		public static bool HasKey(string strKey_)
		{
			return PlayerPrefs.HasKey(strKey_);
		}

		public static string GetString(string strKey_)
		{
			return PlayerPrefs.GetString(strKey_);
		}

		public static void SetString(string strKey_, string strValue_)
		{
			PlayerPrefs.SetString(strKey_, strValue_);
		}

		public static int GetInt(string strKey_, int nDefault_ = 0)
		{
			return PlayerPrefs.GetInt(strKey_, nDefault_);
		}

		public static void SetInt(string strKey_, int nValue_)
		{
			PlayerPrefs.SetInt(strKey_, nValue_);
		}
	}
}
