/*
 * Queues callbacks, with or without a Hashtable argument, from any thread and runs them on Unity's
 * main thread in Update. Each frame takes at most one plain callback and one parameter callback,
 * in FIFO order, so three callbacks queued together run over three frames. The object survives
 * scene loads through DontDestroyOnLoad.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

namespace DorteRia
{
	public class UnityThread : SingletonForGameObject<UnityThread>
    {
		/// <summary>
		/// 파라미터 없는 것들 스레드
		/// </summary>
		List<Action> _listUnityThread;

		/// <summary>
		/// 파라미터 있는 스레드
		/// </summary>
		List<Action<Hashtable>> _listUnityThreadParam;
		List<Hashtable> _listParameter;

		int _nThreadCount;
		int _nThreadParamCount;

		protected override void DorteRiaAwake()
		{
			_listUnityThread = new List<Action>();
			_listUnityThreadParam = new List<Action<Hashtable>>();
			_listParameter = new List<Hashtable>();
			DontDestroyOnLoad(singletonInstance);
		}

		public void AddThread(Action callback_)
		{
			lock (_listUnityThread)
			{
				_listUnityThread.Add(callback_);
				_nThreadCount = _listUnityThread.Count;
			}
		}

		public void AddThread(Hashtable param_, Action<Hashtable> callback_)
		{
			lock (_listUnityThreadParam)
			{
				// Parameters and callbacks are kept in parallel lists under the same lock, so
				// index 0 of each list belongs together.
				_listParameter.Add(param_);
				_listUnityThreadParam.Add(callback_);
				_nThreadParamCount = _listUnityThreadParam.Count;
			}
		}

		void Update()
		{
			Action tempAction = null;
			lock (_listUnityThread)
			{
				if (_nThreadCount > 0)
				{
					_nThreadCount--;
					tempAction = _listUnityThread[0];
					_listUnityThread.RemoveAt(0);
				}
			}

			if (tempAction != null)
			{
				// Callbacks run after the lock is released, so a callback can queue more work
				// without blocking.
				tempAction();
			}

			Action<Hashtable> tempCallback = null;
			Hashtable tempParam = null;
			lock (_listUnityThreadParam)
			{
				if (_nThreadParamCount > 0)
				{
					_nThreadParamCount--;

					tempCallback = _listUnityThreadParam[0];
					_listUnityThreadParam.RemoveAt(0);

					tempParam = _listParameter[0];
					_listParameter.RemoveAt(0);
				}
			}

			if (tempCallback != null)
			{
				tempCallback(tempParam);
			}
		}
    }
}
