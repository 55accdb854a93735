/*
 * Forwards a level data request to the DataManager with the caller's callback.
 */
using UnityEngine.Events;

namespace DorteRia
{
	public static class NetRequestLevelData
	{
		public static void Request(int level_, UnityAction<ResPacketLevelData> onReceive_)
		{
			SingletonForGameObject<DataManager>.Instance.LoadLevelData(level_, onReceive_);
		}
	}
}
