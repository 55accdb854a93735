// Stand-in for DOTween's DG.Tweening.Core.DOGetter.
namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
}
