/*
 * Loads named text assets from a folder under the application's base directory, reading
 * "<name>.json" into a TextAsset. Assets requested with caching stay in a dictionary until Unload
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DorteRia
{
	public class AssetBundleLoader
	{
		private string _strDirectory;
		private Dictionary<string, Object> _dicAsset = new Dictionary<string, Object>();

		public AssetBundleLoader(string strFolder_)
		{
			_strDirectory = Path.Combine(AppContext.BaseDirectory, strFolder_);
		}

		// the bundle is the folder of .json text assets; loading is synchronous here
		public T GetAssetFromAssetBundle<T>(string strAssetName_, bool bCache_, bool bAsync_) where T : Object
		{
			Object asset;
			// A cached asset is returned whatever bCache_ says on this call.
			if (_dicAsset.TryGetValue(strAssetName_, out asset) == false)
			{
				string strPath = Path.Combine(_strDirectory, strAssetName_ + ".json");
				if (File.Exists(strPath) == false)
				{
					// An absent file returns null and is not cached, so the next call checks the
					// disk again.
					return null;
				}

				asset = new TextAsset(File.ReadAllText(strPath));
				if (bCache_)
				{
					_dicAsset[strAssetName_] = asset;
				}
			}

			// The as cast gives null when a TextAsset cannot be cast to T.
			return asset as T;
		}

		public void Unload()
		{
			_dicAsset.Clear();
		}
	}
}
