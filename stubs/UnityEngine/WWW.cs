// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): WWW and WWWForm, real HTTP with HttpClient.
// The request runs in the background (GET, or POST when there is a body); `yield return www` waits until isDone.
// error is "<code> <reason>" for a non-2xx answer (text and bytes still hold the body) or the exception's message;
// responseHeaders has upper-case keys (repeated headers such as SET-COOKIE joined with ", ") and "STATUS".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
		{
			UseCookies = false,
			AllowAutoRedirect = true,
			AutomaticDecompression = DecompressionMethods.All
		});

		private static int s_InFlight;
		private static readonly object s_Lock = new object();

		private readonly string m_Url;
		private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		private volatile bool m_IsDone;
		private byte[] m_Bytes = new byte[0];
		private string m_Text;
		private string m_Error;
		private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		private Texture2D m_Texture;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			}
			catch (Exception e)
			{
				m_Error = e.Message;
				m_IsDone = true;
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
			}
			bool contentType = false;
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key == null || h.Value == null)
					{
						continue;
					}
					if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						contentType |= string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase);
					}
					else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			if (request.Content != null && !contentType)
			{
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			lock (s_Lock)
			{
				s_InFlight++;
			}
			Task.Run(() => Send(request));
		}

		// While a request is in flight a frame lasts at least its real time (up to the given seconds, less if a
		// request ends sooner), as on a device, so that the game's timeouts, counted in frame time, do not run out
		// before the answer can arrive.
		internal static void WaitForNetwork(float seconds)
		{
			lock (s_Lock)
			{
				if (s_InFlight > 0)
				{
					Monitor.Wait(s_Lock, TimeSpan.FromSeconds(Math.Max(0f, seconds)));
				}
			}
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false))
				{
					Dictionary<string, string> headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					AddHeaders(headers, response.Headers);
					AddHeaders(headers, response.Content.Headers);
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					m_ResponseHeaders = headers;
					m_Bytes = body;
					if (!response.IsSuccessStatusCode)
					{
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null && e is HttpRequestException ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
			}
			finally
			{
				request.Dispose();
				m_IsDone = true;
				lock (s_Lock)
				{
					s_InFlight--;
					Monitor.PulseAll(s_Lock);
				}
			}
		}

		private static void AddHeaders(Dictionary<string, string> target, HttpHeaders source)
		{
			foreach (KeyValuePair<string, IEnumerable<string>> h in source)
			{
				target[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
			}
		}

		public override bool keepWaiting { get { return !m_IsDone; } }

		public bool isDone { get { return m_IsDone; } }
		/// <summary>
		/// Progress jumps from 0 to 1 only when the request ends. Unity's WWW reports the
		/// downloaded fraction as the download goes.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }
		public string url { get { return m_Url; } }
		public string error { get { return m_IsDone ? m_Error : null; } }
		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }

		public Dictionary<string, string> responseHeaders
		{
			get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(); }
		}

		public string text
		{
			get
			{
				if (!m_IsDone)
				{
					return string.Empty;
				}
				if (m_Text == null)
				{
					// The body is always decoded as UTF-8. Unity's WWW takes the encoding from the
					// charset in the Content-Type header and falls back to UTF-8.
					m_Text = Encoding.UTF8.GetString(m_Bytes);
				}
				return m_Text;
			}
		}

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					if (m_IsDone)
					{
						m_Texture.LoadImage(m_Bytes);
					}
				}
				return m_Texture;
			}
		}

		public void Dispose()
		{
			if (!m_IsDone)
			{
				m_Cancel.Cancel();
			}
		}

		public static string EscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlEncode(s);
		}
	}

	public class WWWForm
	{
		private readonly List<string> m_Names = new List<string>();
		private readonly List<byte[]> m_Values = new List<byte[]>();
		private readonly List<string> m_FileNames = new List<string>();
		private readonly List<string> m_Types = new List<string>();
		private bool m_ContainsFiles;
		private readonly string m_Boundary = "----StandInFormBoundary" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			m_Names.Add(fieldName);
			m_Values.Add(Encoding.UTF8.GetBytes(value ?? string.Empty));
			m_FileNames.Add(null);
			m_Types.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_ContainsFiles = true;
			m_Names.Add(fieldName);
			m_Values.Add(contents ?? new byte[0]);
			m_FileNames.Add(fileName ?? (fieldName + ".dat"));
			m_Types.Add(mimeType ?? "application/octet-stream");
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, null, null);
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (m_ContainsFiles)
				{
					for (int i = 0; i < m_Names.Count; i++)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("--").Append(m_Boundary).Append("\r\n");
						sb.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n");
						sb.Append("Content-disposition: form-data; name=\"").Append(m_Names[i]).Append('"');
						if (m_FileNames[i] != null)
						{
							sb.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
						}
						sb.Append("\r\n\r\n");
						Write(ms, sb.ToString());
						ms.Write(m_Values[i], 0, m_Values[i].Length);
						Write(ms, "\r\n");
					}
					Write(ms, "--" + m_Boundary + "--\r\n");
				}
				else
				{
					for (int i = 0; i < m_Names.Count; i++)
					{
						if (i > 0)
						{
							Write(ms, "&");
						}
						Write(ms, WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i])));
					}
				}
				return ms.ToArray();
			}
		}

		private static void Write(MemoryStream ms, string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			ms.Write(b, 0, b.Length);
		}
	}
}
