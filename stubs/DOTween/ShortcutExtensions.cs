// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: the Transform tweens.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			float from = 0f;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.position.x, t => {
				Vector3 p = target.position;
				p.x = Lerp(from, endValue, t, snapping);
				target.position = p;
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
			float from = 0f;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.position.y, t => {
				Vector3 p = target.position;
				p.y = Lerp(from, endValue, t, snapping);
				target.position = p;
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			Vector3 from = Vector3.zero;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition, t => {
				target.localPosition = new Vector3(Lerp(from.x, endValue.x, t, snapping), Lerp(from.y, endValue.y, t, snapping), Lerp(from.z, endValue.z, t, snapping));
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			float from = 0f;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition.x, t => {
				Vector3 p = target.localPosition;
				p.x = Lerp(from, endValue, t, snapping);
				target.localPosition = p;
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
			float from = 0f;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition.y, t => {
				Vector3 p = target.localPosition;
				p.y = Lerp(from, endValue, t, snapping);
				target.localPosition = p;
			});
		}

		// Follows the waypoints from the current position in straight lines.
		public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution, Color? gizmoColor = null) {
			// pathType, pathMode, resolution and gizmoColor are ignored here, whereas DOTween
			// follows a Catmull-Rom curve when pathType asks for one.
			Path p = new Path(path);
			return DOTween.Create<Vector3, Path, PathOptions>(target, duration, () => p.Begin(target.position), t => target.position = p.GetPoint(t));
		}

		// Turns each angle the shorter way round, as RotateMode.Fast does.
		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			// The mode is ignored, so FastBeyond360 also takes the short way here, unlike DOTween,
			// where it can turn past 360 degrees.
			Vector3 from = Vector3.zero;
			Vector3 change = Vector3.zero;
			return DOTween.Create<Quaternion, Vector3, QuaternionOptions>(target, duration, () => {
				from = target.eulerAngles;
				change = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
			}, t => target.rotation = Quaternion.Euler(from + change * t));
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) {
			Vector3 from = Vector3.zero;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localScale, t => target.localScale = from + (endValue - from) * t);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) {
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration) {
			float from = 0f;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localScale.x, t => {
				Vector3 s = target.localScale;
				s.x = from + (endValue - from) * t;
				target.localScale = s;
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration) {
			float from = 0f;
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localScale.y, t => {
				Vector3 s = target.localScale;
				s.y = from + (endValue - from) * t;
				target.localScale = s;
			});
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) {
			return target.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
		}

		// Swings the local position to one side then the other, vibrato times a second, and ends at the start.
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) {
			// randomness and snapping are ignored, and each swing lies along strength, whereas
			// DOTween picks a random direction for each shake within randomness degrees of the
			// last.
			Vector3 from = Vector3.zero;
			int shakes = Mathf.Max(1, (int)(vibrato * duration));
			return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition, t => {
				float size = t >= 1f ? 0f : (fadeOut ? 1f - t : 1f);
				float side = (int)(t * shakes) % 2 == 0 ? 1f : -1f;
				target.localPosition = from + strength * (side * size);
			});
		}

		static float Lerp(float from, float to, float t, bool snapping) {
			float v = from + (to - from) * t;
			return snapping ? Mathf.Round(v) : v;
		}

		static float DeltaAngle(float from, float to) {
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}
}
