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
			_listUnityThread.Add(callback_);
			_nThreadCount = _listUnityThread.Count;
		}

		public void AddThread(Hashtable param_, Action<Hashtable> callback_)
		{
			_listParameter.Add(param_);
			_listUnityThreadParam.Add(callback_);
			_nThreadParamCount = _listUnityThreadParam.Count;
		}

		void Update()
		{
			if (_nThreadCount > 0)
			{
				_nThreadCount--;
				Action tempAction = _listUnityThread[0];
				_listUnityThread.RemoveAt(0);

				if (tempAction != null)
				{
					tempAction();
				}
			}

			if (_nThreadParamCount > 0)
			{
				_nThreadParamCount--;

				Action<Hashtable> tempCallback = _listUnityThreadParam[0];
				_listUnityThreadParam.RemoveAt(0);

				Hashtable tempParam = _listParameter[0];
				_listParameter.RemoveAt(0);

				if (tempCallback != null)
				{
					tempCallback(tempParam);
				}
			}
		}
    }
}
