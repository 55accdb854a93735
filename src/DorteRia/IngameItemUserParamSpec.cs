/*
 * Serializable item count record, carried in game-end requests and responses.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class IngameItemUserParamSpec
	{
		public int item_id;
		public int cnt;
	}
}
