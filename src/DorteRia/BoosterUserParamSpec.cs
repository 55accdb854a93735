/*
 * Serializable booster count record, carried in game-end requests and responses.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class BoosterUserParamSpec
	{
		public int booster_id;
		public int cnt;
	}
}
