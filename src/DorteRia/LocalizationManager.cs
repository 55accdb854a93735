using System.Globalization;
using UnityEngine;

namespace DorteRia
{
	public class LocalizationManager : Singleton<LocalizationManager>
	{
		// the device language, as far as the stringtable has it
		public SystemLanguage GetCurrentLanguage()
		{
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English;
		}
	}
}
