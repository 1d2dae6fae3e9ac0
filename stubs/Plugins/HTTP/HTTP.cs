// Stand-in for UnityHTTP (HTTP.Request, HTTP.Response); the library is not available here. Requests
// run on a background task with HttpClient; hosts go through the VALTATRO_HOSTS map (HostMap), and a
// host with no mapping fails like a device without network.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HTTP
{
	// Header names compare case-insensitively; a name may hold several values.
	public class Headers
	{
		private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

		// Replaces every value of the name.
		public void Set(string name, string value)
		{
			entries.RemoveAll(e => string.Equals(e.Key, name, StringComparison.OrdinalIgnoreCase));
			entries.Add(new KeyValuePair<string, string>(name, value));
		}

		public void Add(string name, string value)
		{
			entries.Add(new KeyValuePair<string, string>(name, value));
		}

		public List<string> GetAll(string name)
		{
			List<string> values = new List<string>();
			foreach (KeyValuePair<string, string> e in entries)
			{
				if (string.Equals(e.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					values.Add(e.Value);
				}
			}
			return values;
		}

		internal List<KeyValuePair<string, string>> All
		{
			get { return entries; }
		}
	}

	// The cookies kept for requests with enableCookies. A cookie replaces one of the same name and
	// domain. It is sent when its domain is empty or matches the request's host, it has not expired,
	// and (if Secure) the URL is https.
	public class CookieJar
	{
		private readonly List<Cookie> cookies = new List<Cookie>();

		public void Add(Cookie cookie)
		{
			lock (cookies)
			{
				cookies.RemoveAll(c => c.Name == cookie.Name && string.Equals(c.Domain, cookie.Domain, StringComparison.OrdinalIgnoreCase));
				cookies.Add(cookie);
			}
		}

		internal string HeaderFor(Uri uri)
		{
			List<string> pairs = new List<string>();
			lock (cookies)
			{
				foreach (Cookie c in cookies)
				{
					string domain = c.Domain.TrimStart('.');
					bool domainOk = domain.Length == 0 || uri.Host.Equals(domain, StringComparison.OrdinalIgnoreCase)
						|| uri.Host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
					bool alive = c.Expires == DateTime.MinValue || c.Expires > DateTime.Now;
					if (domainOk && alive && (!c.Secure || uri.Scheme == "https"))
					{
						pairs.Add(c.Name + "=" + c.Value);
					}
				}
			}
			return string.Join("; ", pairs);
		}
	}

	public class Request
	{
		public static CookieJar cookies = new CookieJar();

		private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

		public string method;
		public string uri;
		// Kept for the callers; nothing is cached here.
		public bool useCache;
		public bool enableCookies = true;
		public Headers headers = new Headers();
		public byte[] bytes;

		private volatile bool done;
		private int sentFrame;
		public Exception exception;
		public Response response;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		// The body, as UTF-8.
		public string Text
		{
			get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
			set { bytes = value == null ? null : Encoding.UTF8.GetBytes(value); }
		}

		// An answer does not come in the frame of Send, whose caller has yet to hear of the request.
		// On a device a frame takes its time; here frames run at once, so a later poll of a request
		// that is still out waits up to one frame step of real time for the answer.
		public bool isDone
		{
			get
			{
				if (UnityEngine.Time.frameCount == sentFrame)
				{
					return false;
				}
				if (!done)
				{
					SpinWait.SpinUntil(() => done, TimeSpan.FromSeconds(UnityEngine.Engine.Step));
				}
				return done;
			}
		}

		// Starts the request; isDone turns true when response or exception is set.
		public void Send()
		{
			done = false;
			sentFrame = UnityEngine.Time.frameCount;
			exception = null;
			response = null;
			string mapped = UnityEngine.HostMap.Resolve(uri);
			if (mapped == null)
			{
				// Like a device without network, the request fails a moment later, not inside Send.
				Task.Delay(10).ContinueWith(t =>
				{
					exception = new WebException("No network: cannot reach " + uri, WebExceptionStatus.NameResolutionFailure);
					done = true;
				});
				return;
			}
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), mapped);
			if (bytes != null)
			{
				message.Content = new ByteArrayContent(bytes);
			}
			foreach (KeyValuePair<string, string> h in headers.All)
			{
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
				{
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			if (enableCookies)
			{
				string cookieHeader = cookies.HeaderFor(new Uri(uri));
				if (cookieHeader.Length > 0)
				{
					message.Headers.TryAddWithoutValidation("Cookie", cookieHeader);
				}
			}
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage answer = await client.SendAsync(message))
					{
						Response r = new Response();
						r.status = (int)answer.StatusCode;
						r.message = answer.ReasonPhrase;
						r.Bytes = await answer.Content.ReadAsByteArrayAsync();
						foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Headers)
						{
							foreach (string v in h.Value)
							{
								r.headers.Add(h.Key, v);
							}
						}
						foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Content.Headers)
						{
							foreach (string v in h.Value)
							{
								r.headers.Add(h.Key, v);
							}
						}
						response = r;
					}
				}
				catch (Exception e)
				{
					exception = e;
				}
				finally
				{
					message.Dispose();
					done = true;
				}
			});
		}
	}

	public class Response
	{
		public int status;
		// The status line's reason phrase.
		public string message;
		public byte[] Bytes;
		public Headers headers = new Headers();

		public bool IsOK
		{
			get { return status >= 200 && status < 300; }
		}

		public string Text
		{
			get { return Encoding.UTF8.GetString(Bytes); }
		}
	}
}
