/*
 * Serializable game-end response: an error code plus updated item and booster counts.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class GameEndRes
	{
		public int error;
		public IngameItemUserParamSpec[] item;
		public BoosterUserParamSpec[] booster;
	}
}
