// Stand-in for BestHTTP's BestHTTP.OnRequestFinishedDelegate.
namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
