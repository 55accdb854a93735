/*
 * An empty serializable class with no fields, so it carries no data.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class PacketLevelDataParam
	{
	}
}
