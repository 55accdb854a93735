// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions: the chained settings and callbacks.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween {
			t.delay = delay;
			return t;
		}

		// Eases run linear here.
		public static T SetEase<T>(this T t, Ease ease) where T : Tween {
			return t;
		}

		/// <summary>
		/// Both the ease and the overshoot are ignored here, unlike DOTween.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween {
			return t;
		}

		// Tweens are always killed on completion here.
		public static T SetAutoKill<T>(this T t) where T : Tween {
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween {
			t.onStart = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween {
			t.onUpdate = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			t.onComplete = action;
			return t;
		}
	}
}
