// Stand-in for DOTween's DG.Tweening.TweenExtensions: control of a running tween.
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false) {
			t.KillNow(complete);
		}
	}
}
