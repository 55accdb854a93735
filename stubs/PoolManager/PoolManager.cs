// Stand-in for Path-o-logical PoolManager's PathologicalGames.PoolManager: the ingame effects pool, made in the current scene when first asked for.
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		static SpawnPool _poolOfIngameEffects;

		public static SpawnPool PoolOfIngameEffects {
			get {
				if (_poolOfIngameEffects == null) _poolOfIngameEffects = new GameObject("IngameEffects").AddComponent<SpawnPool>();
				return _poolOfIngameEffects;
			}
		}

		public static bool IsEnablePoolOfIngameEffects {
			get { return PoolOfIngameEffects != null; }
		}
	}
}
