/*
 * Serializable request struct that declares no fields of its own.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct UserIngameItemGetReq
	{
	}
}
