// Stand-in for Unity's WWW, WWWForm and UnityWebRequest: real HTTP with System.Net.Http, one request at a time per server in the order sent (file paths are read from disk), done when the task is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;
using UnityStandIn;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		/// <summary>
		/// Unlike Unity, where binary data makes the form multipart/form-data, this stub decodes
		/// the bytes as UTF-8 text and sends them as an ordinary URL-encoded field, and the headers
		/// below always report application/x-www-form-urlencoded.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents) => AddField(fieldName, Encoding.UTF8.GetString(contents));
		/// <summary>
		/// The file name and MIME type are ignored in this stub, whereas Unity sends them with the
		/// multipart file part.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => AddBinaryData(fieldName, contents);
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in m_Fields) sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Task<HttpResult> m_Task;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Task = HttpResult.Send(postData == null ? "GET" : "POST", url, postData, headers);
		}

		HttpResult Result => m_Task.IsCompleted ? m_Task.Result : null;
		public string url { get; }
		public bool isDone => m_Task.IsCompleted;
		public override bool keepWaiting => !isDone;
		/// <summary>
		/// Progress here is only 0 until the request finishes and 1 after, while Unity reports
		/// fractional progress during the transfer.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
		public float uploadProgress => isDone ? 1f : 0f;
		public int bytesDownloaded => Result?.Data.Length ?? 0;
		public byte[] bytes => Result?.Data ?? new byte[0];
		public string text => Result == null ? "" : Encoding.UTF8.GetString(Result.Data);
		// null on success; "404 Not Found" for an HTTP error, as Unity's WWW says it.
		public string error => Result == null ? null : Result.Error ?? (Result.Code >= 400 ? Result.Code + " " + Result.Reason : null);
		// Header names in upper case, with the status line under "STATUS".
		public Dictionary<string, string> responseHeaders
		{
			get
			{
				var h = new Dictionary<string, string>();
				if (Result == null) return h;
				foreach (var kv in Result.Headers) h[kv.Key.ToUpperInvariant()] = kv.Value;
				if (Result.Code > 0) h["STATUS"] = "HTTP/1.1 " + Result.Code + " " + Result.Reason;
				return h;
			}
		}
		/// <summary>
		/// Unity decodes the downloaded image into the texture; this stub ignores the response
		/// bytes and always returns a new blank 2x2 texture.
		/// </summary>
		public Texture2D texture => new Texture2D(2, 2);
		/// <summary>
		/// Unity builds the clip from the downloaded audio data; this stub returns an empty clip
		/// and ignores the response.
		/// </summary>
		public AudioClip GetAudioClip() => new AudioClip();
		public void Dispose() { }

		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace("+", " "));
	}
}

namespace UnityEngine.Networking
{
	internal sealed class HttpResult
	{
		public long Code;
		public string Reason = "", Error;
		public byte[] Data = new byte[0];
		public Dictionary<string, string> Headers = new Dictionary<string, string>();

		static readonly HttpClient s_Http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		// The last request to each server: the next one goes once it is answered, so a server gets them in the order sent.
		static readonly Dictionary<string, Task<HttpResult>> s_LastPerServer = new Dictionary<string, Task<HttpResult>>();

		public static Task<HttpResult> Send(string method, string url, byte[] body, IDictionary<string, string> headers, int timeoutSeconds = 0)
		{
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				return Task.FromResult(ReadFile(url));
			string server = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.Authority : url;
			lock (s_LastPerServer)
			{
				s_LastPerServer.TryGetValue(server, out Task<HttpResult> previous);
				return s_LastPerServer[server] = Task.Run(async () =>
				{
					if (previous != null)
						await previous;
					var r = new HttpResult();
					try
					{
						var req = new HttpRequestMessage(new HttpMethod(method), url);
						if (body != null) req.Content = new ByteArrayContent(body);
						if (headers != null)
							foreach (var h in headers)
							{
								if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { req.Content ??= new ByteArrayContent(new byte[0]); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
								else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						using var cts = new System.Threading.CancellationTokenSource();
						if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
						using var resp = await s_Http.SendAsync(req, cts.Token);
						r.Code = (long)resp.StatusCode;
						r.Reason = resp.ReasonPhrase ?? "";
						r.Data = await resp.Content.ReadAsByteArrayAsync();
						foreach (var h in resp.Headers) r.Headers[h.Key] = string.Join(", ", h.Value);
						foreach (var h in resp.Content.Headers) r.Headers[h.Key] = string.Join(", ", h.Value);
					}
					catch (Exception e) { r.Error = e is OperationCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message; }
					return r;
				});
			}
		}

		static HttpResult ReadFile(string url)
		{
			string path = url;
			int i = path.IndexOf("file://", StringComparison.OrdinalIgnoreCase);
			if (i >= 0) path = path.Substring(i + 7);
			var r = new HttpResult();
			if (File.Exists(path)) { r.Data = File.ReadAllBytes(path); r.Code = 200; r.Reason = "OK"; }
			else r.Error = "Couldn't open file " + path;
			return r;
		}
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public bool isDone => m_Data != null;
		public byte[] data => m_Data;
		public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data => m_Data;
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";

		readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
		Task<HttpResult> m_Task;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		/// <summary>
		/// These two flags are only stored in this stub and have no effect on the request, unlike
		/// Unity, which applies them to the transfer.
		/// </summary>
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; }

		HttpResult Done => m_Task != null && m_Task.IsCompleted ? m_Task.Result : null;
		public bool isDone => Done != null;
		public long responseCode => Done?.Code ?? 0;
		public bool isNetworkError => Done?.Error != null;
		public bool isHttpError => Done != null && Done.Error == null && Done.Code >= 400;
		public Result result => Done == null ? Result.InProgress : isNetworkError ? Result.ConnectionError : isHttpError ? Result.ProtocolError : Result.Success;
		public string error => Done == null ? null : Done.Error ?? (Done.Code >= 400 ? "HTTP/1.1 " + Done.Code + " " + Done.Reason : null);
		public float downloadProgress => isDone ? 1f : 0f;
		public float uploadProgress => isDone ? 1f : 0f;
		public ulong downloadedBytes => (ulong)(Done?.Data.Length ?? 0);

		public void SetRequestHeader(string name, string value) { m_RequestHeaders[name] = value; }
		public string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out var v) ? v : null;
		public string GetResponseHeader(string name)
		{
			if (Done == null) return null;
			foreach (var kv in Done.Headers) if (kv.Key.Equals(name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
			return null;
		}
		public Dictionary<string, string> GetResponseHeaders() => Done == null ? null : new Dictionary<string, string>(Done.Headers);

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var headers = new Dictionary<string, string>(m_RequestHeaders);
			if (uploadHandler?.contentType != null && !headers.ContainsKey("Content-Type")) headers["Content-Type"] = uploadHandler.contentType;
			m_Task = HttpResult.Send(method, url, uploadHandler?.data, headers, timeout);
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			Engine.WatchOperation(op, () =>
			{
				if (!isDone) return false;
				if (downloadHandler != null) downloadHandler.m_Data = Done.Data;
				return true;
			});
			return op;
		}
		[Obsolete] public AsyncOperation Send() => SendWebRequest();
		/// <summary>
		/// Abort does nothing in this stub, so the request still runs to completion, whereas Unity
		/// stops the request.
		/// </summary>
		public void Abort() { }
		public void Dispose() { }

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
		public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
		public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));
		public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		public static UnityWebRequest Post(string uri, string postData) =>
			new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWW.EscapeURL(postData))) { contentType = "application/x-www-form-urlencoded" });
		public static UnityWebRequest Post(string uri, WWWForm formData) =>
			new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" });
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			var form = new WWWForm();
			foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
			return Post(uri, form);
		}
		public static string EscapeURL(string s) => WWW.EscapeURL(s);
		public static string UnEscapeURL(string s) => WWW.UnEscapeURL(s);
	}
}

namespace UnityStandIn
{
	using UnityEngine;

	public static partial class Engine
	{
		static readonly List<KeyValuePair<AsyncOperation, Func<bool>>> s_Requests = new List<KeyValuePair<AsyncOperation, Func<bool>>>();

		internal static void WatchOperation(AsyncOperation op, Func<bool> done) => s_Requests.Add(new KeyValuePair<AsyncOperation, Func<bool>>(op, done));

		// Completes the operations whose work has finished; called at the start of each frame.
		static void PollRequests()
		{
			foreach (var r in s_Requests.ToArray())
				if (r.Value()) { s_Requests.Remove(r); r.Key.Complete(); }
		}
	}
}
