/*
 * Serializable config response: an error code plus the config data.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ConfigRes
	{
		public int error;
		public ConfigResData config;
	}
}
