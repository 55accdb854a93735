// Stand-in for DOTween's DG.Tweening.DOTweenModuleSprite: the SpriteRenderer tweens.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTweenModuleSprite
	{
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) {
			Color from = Color.white;
			// The colour changes linearly with time here, unlike DOTween, whose default ease is
			// OutQuad.
			return DOTween.Create<Color, Color, ColorOptions>(target, duration, () => from = target.color, t => target.color = Color.Lerp(from, endValue, t));
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) {
			float from = 0f;
			return DOTween.Create<Color, Color, ColorOptions>(target, duration, () => from = target.color.a, t => {
				Color c = target.color;
				c.a = from + (endValue - from) * t;
				target.color = c;
			});
		}
	}
}
