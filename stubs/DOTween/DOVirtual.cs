// Stand-in for DOTween's DG.Tweening.DOVirtual: a callback after a delay.
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) {
			Tween tween = DOTween.Create<float, float, FloatOptions>(callback, delay, null, null);
			tween.onComplete = callback;
			return tween;
		}
	}
}
