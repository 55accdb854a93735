/*
 * Serializable response: an int error plus an IngameItemUserParamSpec array.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class UserIngameItemGetRes
	{
		public int error;
		public IngameItemUserParamSpec[] item;
	}
}
