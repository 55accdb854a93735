// Stand-in for DOTween's DG.Tweening.DOTween: generic tweens and kill by target.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			float from = 0f;
			return Create<float, float, FloatOptions>(null, duration, () => from = getter(), t => setter(from + (endValue - from) * t));
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) {
			int from = 0;
			return Create<int, int, NoOptions>(null, duration, () => from = getter(), t => setter((int)Math.Round(from + (endValue - from) * t)));
		}

		/// <summary>
		/// The stub matches a tween only by its target, not its id, unlike DOTween, which kills by
		/// target or id.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false) {
			int killed = 0;
			foreach (Tween tween in DOTweenComponent.tweens.ToArray()) {
				if (tween.active && Equals(tween.target, targetOrId)) {
					tween.KillNow(complete);
					killed++;
				}
			}
			return killed;
		}

		internal static TweenerCore<T1, T2, TPlugOptions> Create<T1, T2, TPlugOptions>(object target, float duration, Action startup, Action<float> apply) {
			return DOTweenComponent.Add(new TweenerCore<T1, T2, TPlugOptions>(target, duration, startup, apply));
		}
	}
}
