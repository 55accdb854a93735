/*
 * Serializable response that carries just an int error.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ShopMoveRes
	{
		public int error;
	}
}
