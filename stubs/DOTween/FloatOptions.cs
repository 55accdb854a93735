// Stand-in for DOTween's DG.Tweening.Plugins.Options.FloatOptions (no options are set here).
namespace DG.Tweening.Plugins.Options
{
	public class FloatOptions
	{
	}
}
