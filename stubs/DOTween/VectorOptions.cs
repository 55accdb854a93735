// Stand-in for DOTween's DG.Tweening.Plugins.Options.VectorOptions (no options are set here).
namespace DG.Tweening.Plugins.Options
{
	public class VectorOptions
	{
	}
}
