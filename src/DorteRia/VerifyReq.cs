/*
 * Serializable sign-in request of string fields; facebook_id and device_id are the two that
 * Server.Verify requires.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct VerifyReq
	{
		public string device;
		public string verify_type;
		public string verify_id;
		public string facebook_id;
		public string device_id;
		public string ad_id;
		public string app_ver;
	}
}
