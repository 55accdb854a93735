// Stand-in for DOTween's DG.Tweening.Tweener: a tween that changes one value.
namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
	}
}
