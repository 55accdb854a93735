/*
 * Serializable config request carrying the device string and the client version.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct ConfigReq
	{
		public string device;
		public int version;
	}
}
