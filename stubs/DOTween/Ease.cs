// Stand-in for DOTween's DG.Tweening.Ease (the eases run linear here).
namespace DG.Tweening
{
	public enum Ease
	{
		InSine,
		OutSine,
		InQuad,
		InCubic,
		OutCubic,
		InQuart,
		OutQuart,
		InExpo,
		OutExpo,
		OutCirc,
		OutElastic,
		InBack,
		OutBack,
		OutBounce,
		Flash
	}
}
