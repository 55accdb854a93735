// Stand-in for DOTween's DG.Tweening.DOTweenModuleUI: the uGUI tweens.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) {
			float from = 0f;
			// The alpha changes linearly with time here, unlike DOTween, whose default ease is
			// OutQuad.
			return DOTween.Create<float, float, FloatOptions>(target, duration, () => from = target.alpha, t => target.alpha = from + (endValue - from) * t);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) {
			float from = 0f;
			return DOTween.Create<Color, Color, ColorOptions>(target, duration, () => from = target.color.a, t => {
				Color c = target.color;
				c.a = from + (endValue - from) * t;
				target.color = c;
			});
		}
	}
}
