// Stand-in for the Facebook SDK's Facebook.Unity.LoginResult: the answer of a login.
namespace Facebook.Unity
{
	internal class LoginResult : ILoginResult
	{
		public string Error { get; }
		public bool Cancelled { get; }
		public AccessToken AccessToken { get; }

		internal LoginResult(AccessToken accessToken) {
			AccessToken = accessToken;
		}
	}
}
