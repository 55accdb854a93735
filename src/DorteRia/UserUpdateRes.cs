/*
 * Serializable response that carries only an int error field.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class UserUpdateRes
	{
		public int error;
	}
}
