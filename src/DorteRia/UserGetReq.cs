/*
 * Serializable request struct with no declared fields.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct UserGetReq
	{
	}
}
