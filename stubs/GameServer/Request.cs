// Part of the game-server stand-in (stubs/GameServer): one client request as the handlers read it, from either
// stack (form fields, or stack B's data=<JSON>), with the user its session cookie names; and the error a handler
// answers with.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace GameServer
{
	public class Request
	{
		public const string COOKIE_NAME = "sid";

		public Server server;
		public string method;
		public string path;
		/// <summary>
		/// The path after "/ajax" (e.g. "/user/create"); null for a path outside /ajax.
		/// </summary>
		public string api;
		/// <summary>
		/// Stack B (header X-Api: 2).
		/// </summary>
		public bool isApi2;
		public NameValueCollection form;
		/// <summary>
		/// Stack B's data field, parsed; empty for stack A or a GET.
		/// </summary>
		public JsonObject data;
		public string session;
		/// <summary>
		/// The user of the session cookie, or null.
		/// </summary>
		public UserState user;
		/// <summary>
		/// Set by a handler that opens a session: sent back as Set-Cookie.
		/// </summary>
		public string newSession;

		public Request(Server server, HttpListenerRequest http)
		{
			this.server = server;
			method = http.HttpMethod;
			path = http.Url.AbsolutePath;
			api = path.StartsWith("/ajax/") ? path.Substring("/ajax".Length) : null;
			isApi2 = http.Headers["X-Api"] == "2";

			form = HttpUtility.ParseQueryString(http.Url.Query);
			if (http.HasEntityBody)
			{
				string body;
				using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				form.Add(HttpUtility.ParseQueryString(body));
			}

			data = new JsonObject();
			string json = form["data"];
			if (isApi2 && !string.IsNullOrEmpty(json))
			{
				data = JsonNode.Parse(json) as JsonObject;
			}

			Cookie cookie = http.Cookies[COOKIE_NAME];
			session = cookie != null ? cookie.Value : null;
			user = server.store.GetBySession(session);
		}

		/// <summary>
		/// A parameter by name: a form field (stack A) or a key of the data JSON (stack B); null when absent.
		/// </summary>
		public string Get(string key)
		{
			if (isApi2)
			{
				JsonNode node = data[key];
				return node != null ? node.ToString() : null;
			}
			return form[key];
		}

		public int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return int.TryParse(Get(key), out value) ? value : defaultValue;
		}

		public long GetLong(string key, long defaultValue = 0)
		{
			long value;
			return long.TryParse(Get(key), out value) ? value : defaultValue;
		}

		public UserState RequireUser()
		{
			if (user == null)
			{
				throw new ApiError(ApiError.UNKNOWN, "no session");
			}
			return user;
		}

		/// <summary>
		/// Opens a new session for the user: the answer carries its cookie.
		/// </summary>
		public void OpenSession(UserState u)
		{
			user = u;
			newSession = server.store.NewSession(u.id);
		}

		/// <summary>
		/// The fields as key=value, each value cut to limit characters (passwords as stars).
		/// </summary>
		public string Describe(int limit = int.MaxValue)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string key in form.AllKeys)
			{
				string value = form[key] ?? string.Empty;
				if (key != null && key.ToLowerInvariant().Contains("password"))
				{
					value = new string('*', value.Length);
				}
				sb.Append(key).Append('=').Append(value.Length > limit ? value.Substring(0, limit) + "..." : value).Append(' ');
			}
			return sb.ToString().TrimEnd();
		}
	}

	/// <summary>
	/// A failure the server answers inside the body (HTTP 200): code is the client's ErrorCode number; model holds
	/// the fields a stack-A caller still reads beside the error.
	/// </summary>
	public class ApiError : Exception
	{
		// The client's ErrorCode numbers (src/ErrorCode.cs).
		public const int UNKNOWN = 1;
		public const int USER_ALREADY_REGISTRY = 2;
		public const int USERAGE_INVALID_BIRTH = 3;
		public const int GOLD_LACK_GOLD = 4;
		public const int FRIENDISLAND_ALREADY_LIKE = 5;
		public const int FRIENDISLAND_ALREADY_REGISTERED = 6;
		public const int FRIENDISLAND_LACK_GOLD = 7;

		/// <summary>
		/// Drarivan.ErrorType of a stack-B error: 1 NON_CRITICAL, 2 CRITICAL.
		/// </summary>
		public enum Type
		{
			NON_CRITICAL = 1,
			CRITICAL = 2,
		}

		public int code;
		public Type type = Type.NON_CRITICAL;
		public JsonObject model;

		public ApiError(int code, string message, JsonObject model = null) : base(message)
		{
			this.code = code;
			this.model = model;
		}
	}
}
