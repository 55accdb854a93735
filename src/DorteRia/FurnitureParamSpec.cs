/*
 * Serializable furniture state record, sent and received by the furniture-set packets.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class FurnitureParamSpec
	{
		public int stage;
		public uint flag;
		public string ptype;
		public int script_start;
		public int script_end;
	}
}
