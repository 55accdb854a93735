/*
 * Serializable response whose only field is an int error.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class UserBoosterGetRes
	{
		public int error;
	}
}
