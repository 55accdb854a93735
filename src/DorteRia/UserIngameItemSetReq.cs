/*
 * Serializable request struct carrying one IngameItemUserParamSpec array.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct UserIngameItemSetReq
	{
		public IngameItemUserParamSpec[] item;
	}
}
