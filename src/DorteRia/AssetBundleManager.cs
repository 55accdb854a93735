/*
 * Singleton holding the loader for the "Data" folder; UnloadAll empties its cache.
 */
using UnityEngine;

namespace DorteRia
{
	public class AssetBundleManager : SingletonForGameObject<AssetBundleManager>
	{
		public AssetBundleLoader assetBundleLoaderJsonData = new AssetBundleLoader("Data");

		public void UnloadAll()
		{
			assetBundleLoaderJsonData.Unload();
		}
	}
}
