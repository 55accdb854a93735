// Stand-in for DOTween's DG.Tweening.Plugins.Options.QuaternionOptions (no options are set here).
namespace DG.Tweening.Plugins.Options
{
	public class QuaternionOptions
	{
	}
}
