/*
 * Loads <name>.json from Data/Levels under the app base directory into T, returning null when the
 * file is absent.
 */
using System;
using System.IO;
using UnityEngine;

namespace DorteRia
{
	public class JsonManager : Singleton<JsonManager>
	{
		public T Load<T>(string strName_) where T : class
		{
			string strPath = Path.Combine(AppContext.BaseDirectory, "Data", "Levels", strName_ + ".json");
			if (File.Exists(strPath) == false)
			{
				return null;
			}

			return JsonUtility.FromJson<T>(File.ReadAllText(strPath));
		}
	}
}
