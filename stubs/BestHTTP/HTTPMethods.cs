// Stand-in for BestHTTP's BestHTTP.HTTPMethods.
namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		/// <summary>
		/// BestHTTP declares more methods; only these two exist here.
		/// </summary>
		Post
	}
}
