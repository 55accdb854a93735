/*
 * An empty serializable class that declares no fields or members.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ResPacketBase
	{
	}
}
