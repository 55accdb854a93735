/*
 * Serializable response holding a single int error field.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class UserBoosterSetRes
	{
		public int error;
	}
}
