/*
 * Serializable nickname change request carrying the requested nickname string.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct NicknameReq
	{
		public string nickname;
	}
}
