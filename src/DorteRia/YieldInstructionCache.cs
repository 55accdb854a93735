/*
 * Returns one shared WaitForSeconds per duration, made on the first request and reused after that,
 * so repeated waits allocate nothing new. Keys match only exact float values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
	public static class YieldInstructionCache
	{
		private static Dictionary<float, WaitForSeconds> _dicWaitForSeconds = new Dictionary<float, WaitForSeconds>();

		public static WaitForSeconds WaitForSeconds(float fSeconds_)
		{
			WaitForSeconds wfs;
			if (_dicWaitForSeconds.TryGetValue(fSeconds_, out wfs) == false)
			{
				wfs = new WaitForSeconds(fSeconds_);
				_dicWaitForSeconds.Add(fSeconds_, wfs);
			}

			return wfs;
		}
	}
}
