// Stand-in for the Facebook SDK's Facebook.Unity.HideUnityDelegate.
namespace Facebook.Unity
{
	public delegate void HideUnityDelegate(bool isUnityShown);
}
