// Stand-in for DOTween's DG.Tweening.Core.TweenerCore: the typed tweener the shortcuts return.
using System;

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener
	{
		internal TweenerCore(object target, float duration, Action startup, Action<float> apply) {
			this.target = target;
			this.duration = duration;
			this.startup = startup;
			this.apply = apply;
		}
	}
}
