/*
 * Sign-in answer, holding the error, access_token, uid and newmember keys that Server.Verify
 * returns.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class VerifyRes
	{
		public int error;
		public string access_token;
		public int uid;
		public int newmember;
	}
}
