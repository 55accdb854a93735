// Stand-in for the Facebook SDK's Facebook.Unity.ILoginResult.
namespace Facebook.Unity
{
	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}
}
