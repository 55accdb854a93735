// Stand-in for BestHTTP's BestHTTP.HTTPResponse: the status and body of an answer.
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; }
		public byte[] Data { get; }

		public string DataAsText {
			get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
		}

		internal HTTPResponse(int statusCode, byte[] data) {
			StatusCode = statusCode;
			Data = data;
		}
	}
}
