// Stand-in for DOTween's DG.Tweening.PathType (paths run linear here).
namespace DG.Tweening
{
	public enum PathType
	{
		CatmullRom
	}
}
