// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent: the hidden runner that advances every live tween each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		static DOTweenComponent _instance;
		internal static readonly List<Tween> tweens = new List<Tween>();

		internal static T Add<T>(T tween) where T : Tween {
			if (_instance == null) {
				GameObject go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(tween);
			return tween;
		}

		void Update() {
			float dt = Time.deltaTime;
			for (int i = 0, n = tweens.Count; i < n; i++) {
				tweens[i].Advance(dt);
			}
			tweens.RemoveAll(t => !t.active);
		}

		// The tweens go with their runner (an engine reset).
		void OnDestroy() {
			tweens.Clear();
		}
	}
}
