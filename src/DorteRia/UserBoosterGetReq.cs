/*
 * Serializable request struct that declares no fields at all.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct UserBoosterGetReq
	{
	}
}
