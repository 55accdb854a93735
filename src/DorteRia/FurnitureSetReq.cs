/*
 * Serializable furniture-set request: a coin value plus the furniture records.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct FurnitureSetReq
	{
		public int coin;
		public FurnitureParamSpec[] furniture;
	}
}
