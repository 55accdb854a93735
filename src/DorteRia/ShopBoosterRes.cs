/*
 * Serializable response holding an int error and one BoosterUserParamSpec.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ShopBoosterRes
	{
		public int error;
		public BoosterUserParamSpec booster;
	}
}
