/*
 * Serializable furniture-set response: an error code and the resulting furniture records.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class FurnitureSetRes
	{
		public int error;
		public FurnitureParamSpec[] furniture;
	}
}
