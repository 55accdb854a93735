// Stand-in for BestHTTP's BestHTTP.HTTPRequest over System.Net.Http: sent in the background, finished on the main thread; a coroutine can yield it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public class HTTPRequest : IEnumerator
	{
		static readonly Dictionary<TimeSpan, HttpClient> _clients = new Dictionary<TimeSpan, HttpClient>();

		readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>();
		readonly OnRequestFinishedDelegate _callback;
		CancellationTokenSource _cts;

		public Uri Uri { get; set; }
		public HTTPMethods MethodType { get; set; }
		public byte[] RawData { get; set; }
		/// <summary>
		/// This stub never sets IsRedirected or RedirectCount, even when HttpClient follows a
		/// redirect; BestHTTP updates them when it redirects.
		/// </summary>
		public bool IsRedirected { get; set; }
		public int RedirectCount { get; set; }
		/// <summary>
		/// Here Downloaded and DownloadLength are set only once, to the body size, when the request
		/// finishes. BestHTTP reports them as the download progresses.
		/// </summary>
		public int Downloaded { get; set; }
		public int DownloadLength { get; set; }
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public HTTPRequestStates State { get; private set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }

		public HTTPRequest(Uri uri) {
			Uri = uri;
		}

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) {
			Uri = uri;
			_callback = callback;
		}

		public void AddHeader(string name, string value) {
			if (!_headers.TryGetValue(name, out List<string> values)) {
				values = new List<string>();
				_headers.Add(name, values);
			}
			values.Add(value);
		}

		public void SetHeader(string name, string value) {
			_headers[name] = new List<string> { value };
		}

		public HTTPRequest Send() {
			HTTPUpdateDelegator.CheckInstance();
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
			if (RawData != null) message.Content = new ByteArrayContent(RawData);
			foreach (KeyValuePair<string, List<string>> header in _headers) {
				if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null) {
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			if (!_clients.TryGetValue(ConnectTimeout, out HttpClient client)) {
				client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
				_clients.Add(ConnectTimeout, client);
			}
			CancellationTokenSource cts = new CancellationTokenSource(Timeout);
			_cts = cts;
			State = HTTPRequestStates.Processing;
			Task.Run(() => Run(client, message, cts));
			return this;
		}

		public void Clear() {
			_headers.Clear();
			RawData = null;
			IsRedirected = false;
			RedirectCount = 0;
			Downloaded = DownloadLength = 0;
			_cts = null;
			State = HTTPRequestStates.Initial;
			Response = null;
			Exception = null;
		}

		async Task Run(HttpClient client, HttpRequestMessage message, CancellationTokenSource cts) {
			HTTPResponse response = null;
			Exception error = null;
			HTTPRequestStates state = HTTPRequestStates.Finished;
			try {
				using (HttpResponseMessage answer = await client.SendAsync(message, cts.Token)) {
					byte[] data = await answer.Content.ReadAsByteArrayAsync(cts.Token);
					response = new HTTPResponse((int)answer.StatusCode, data);
				}
			}
			catch (Exception e) {
				error = e;
				if (cts.IsCancellationRequested) state = HTTPRequestStates.TimedOut;
				else if (e is OperationCanceledException) state = HTTPRequestStates.ConnectionTimedOut;
				else state = HTTPRequestStates.Error;
			}
			HTTPUpdateDelegator.Enqueue(() => Finish(cts, state, response, error));
		}

		void Finish(CancellationTokenSource cts, HTTPRequestStates state, HTTPResponse response, Exception error) {
			cts.Dispose();
			if (cts != _cts) return;
			State = state;
			Response = response;
			Exception = error;
			if (response != null) Downloaded = DownloadLength = response.Data.Length;
			if (_callback != null) _callback(this, response);
		}

		object IEnumerator.Current {
			get { return null; }
		}

		bool IEnumerator.MoveNext() {
			return State < HTTPRequestStates.Finished;
		}

		void IEnumerator.Reset() {
			throw new NotSupportedException();
		}
	}
}
