// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken: the signed-in user's token.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; }

		internal AccessToken(string userId) {
			UserId = userId;
		}
	}
}
