// Stand-in for DOTween's DG.Tweening.PathMode.
namespace DG.Tweening
{
	public enum PathMode
	{
		Sidescroller2D
	}
}
