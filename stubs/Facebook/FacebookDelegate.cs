// Stand-in for the Facebook SDK's Facebook.Unity.FacebookDelegate.
namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
