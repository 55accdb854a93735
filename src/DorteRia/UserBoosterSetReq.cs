/*
 * Serializable request struct carrying one array of BoosterUserParamSpec entries.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct UserBoosterSetReq
	{
		public BoosterUserParamSpec[] booster;
	}
}
