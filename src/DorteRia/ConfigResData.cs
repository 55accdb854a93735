/*
 * Serializable config payload holding the server version and a force-update value.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ConfigResData
	{
		public int version;
		public int force_update;
	}
}
