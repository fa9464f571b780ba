// Stand-in for UnityEngine's WWW and WWWForm: real HTTP through HttpClient (the default proxy, so http_proxy is
// honoured), started at construction and polled by coroutines through isDone / keepWaiting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
		readonly string boundary = "form-" + Guid.NewGuid().ToString("N");

		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public void AddBinaryData(string name, byte[] contents) { files.Add(new KeyValuePair<string, byte[]>(name, contents ?? new byte[0])); }

		public Dictionary<string, string> headers
		{
			get
			{
				var h = new Dictionary<string, string>();
				h["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (files.Count == 0)
				{
					var parts = new List<string>();
					foreach (var f in fields) parts.Add(WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
					return Encoding.UTF8.GetBytes(string.Join("&", parts));
				}
				var s = new MemoryStream();
				Action<string> write = t => { var b = Encoding.UTF8.GetBytes(t); s.Write(b, 0, b.Length); };
				foreach (var f in fields)
					write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in files)
				{
					write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filename=\"" + f.Key + ".dat\"\r\nContent-Type: application/octet-stream\r\n\r\n");
					s.Write(f.Value, 0, f.Value.Length);
					write("\r\n");
				}
				write("--" + boundary + "--\r\n");
				return s.ToArray();
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		readonly ManualResetEventSlim finished = new ManualResetEventSlim();
		byte[] body = new byte[0];
		string err;
		Dictionary<string, string> headersIn = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			Run(request);
		}

		async void Run(HttpRequestMessage request)
		{
			try
			{
				using (var response = await client.SendAsync(request, cancel.Token))
				{
					body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					var h = new Dictionary<string, string>();
					h["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var kv in response.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					foreach (var kv in response.Content.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					headersIn = h;
					if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				err = e is OperationCanceledException ? "Aborted" : e.Message;
			}
			finally
			{
				request.Dispose();
				done = true;
				finished.Set();
			}
		}

		// Frames on a device take real time: polling a pending request waits up to one frame (1/30 s) for it.
		public bool isDone { get { return done || finished.Wait(33); } }
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? new UTF8Encoding(false).GetString(body).TrimStart('\uFEFF') : ""; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headersIn : new Dictionary<string, string>(); } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public override bool keepWaiting { get { return !isDone; } }

		public void Dispose() { cancel.Cancel(); }
	}
}
