/*
 * Serializable response that holds only an int error field.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ShopLifeRes
	{
		public int error;
	}
}
