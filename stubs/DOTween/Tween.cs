// Stand-in for DOTween's DG.Tweening.Tween: a timed change advanced each frame by the DOTween runner.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public TweenCallback onComplete;
		internal TweenCallback onStart;
		internal TweenCallback onUpdate;
		internal object target;
		internal float duration;
		internal float delay;
		internal bool active = true;
		internal Action startup;
		internal Action<float> apply;
		bool _started;
		float _elapsed;

		internal void Advance(float dt) {
			if (!active) return;
			if (target is UnityEngine.Object o && o == null) {
				active = false;
				return;
			}
			_elapsed += dt;
			if (!_started) {
				if (_elapsed < delay) return;
				_elapsed -= delay;
				Begin();
			}
			float t = duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;
			if (apply != null) apply(t);
			if (onUpdate != null) onUpdate();
			if (t >= 1f && active) {
				active = false;
				if (onComplete != null) onComplete();
			}
		}

		// Ends the tween; with complete, it first jumps to the end and calls onComplete.
		internal void KillNow(bool complete) {
			if (!active) return;
			active = false;
			if (!complete) return;
			if (!_started) Begin();
			if (apply != null) apply(1f);
			if (onComplete != null) onComplete();
		}

		void Begin() {
			_started = true;
			if (startup != null) startup();
			if (onStart != null) onStart();
		}
	}
}
