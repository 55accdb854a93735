/*
 * Serializable nickname response holding only the server error code.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class NicknameRes
	{
		public int error;
	}
}
