// Stand-in for BestHTTP's BestHTTP.HTTPUpdateDelegator: the hidden runner that delivers finished requests on the main thread.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPUpdateDelegator : MonoBehaviour
	{
		static HTTPUpdateDelegator _instance;
		static readonly ConcurrentQueue<Action> _finished = new ConcurrentQueue<Action>();

		internal static void CheckInstance() {
			if (_instance != null) return;
			GameObject go = new GameObject("HTTP Update Delegator");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<HTTPUpdateDelegator>();
		}

		internal static void Enqueue(Action finish) {
			_finished.Enqueue(finish);
		}

		void Update() {
			while (_finished.TryDequeue(out Action finish)) {
				finish();
			}
		}
	}
}
