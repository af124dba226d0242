// Stand-in for the game's server (the service behind scheme://apiHost/ajax/<path>, which is not part of this
// project): a small HTTP server on this machine that answers the client's two request stacks from a JSON file per
// user and the master data files in data/. It keeps no premium-currency shop: nothing here pays or grants gold.
//
// Stack A (HTTPRequest2): form fields in; a flat JSON model out, errors as "error": ["<ErrorCode number>", "message"].
//   The client runs Regex.Unescape over these bodies before parsing them, so every backslash of the JSON text is
//   sent doubled: after the client's unescape the text is plain JSON again, quotes inside strings included.
// Stack B (Drarivan.Networking, header X-Api: 2): one form field data=<JSON> in; {"response", "error", "p", "m", "g"} out.
// Every answer is HTTP 200. Each request is logged on one line (its path, user, fields and the start of the answer).
// Unknown paths and the logging paths (/actionlog/*, /log/save, /report/*) without a handler are answered "[]"
// (stack A) or {"response": null} (stack B).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public delegate JsonNode Handler(Request req);

	public class Server
	{
		public const int DEFAULT_PORT = 18080;
		public const string DEFAULT_STATE_FOLDER = "GameServerState";

		public static readonly JsonSerializerOptions JSON_OPTIONS = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			IncludeFields = true,
		};

		int m_port;
		string m_stateFolder;
		string m_dataFolder;
		HttpListener m_listener;
		Thread m_thread;
		readonly object m_lock = new object();
		Dictionary<string, Handler> m_handlers = new Dictionary<string, Handler>();
		Dictionary<string, JsonNode> m_masters = new Dictionary<string, JsonNode>();
		UserStore m_store;

		public Server(int port, string stateFolder)
		{
			m_port = port;
			m_stateFolder = Path.GetFullPath(stateFolder);
			m_dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
			m_store = new UserStore(m_stateFolder);
			UserHandlers.Register(m_handlers);
			PresentHandlers.Register(m_handlers);
			MissionHandlers.Register(m_handlers);
			FriendHandlers.Register(m_handlers);
			TravelerHandlers.Register(m_handlers);
			MasterHandlers.Register(m_handlers);
			TradeHandlers.Register(m_handlers);
			EventFishBookHandlers.Register(m_handlers);
			CustomerHandlers.Register(m_handlers);
			EventHandlers.Register(m_handlers);
		}

		public int port { get { return m_port; } }
		public string stateFolder { get { return m_stateFolder; } }
		/// <summary>
		/// The host part the client's Credentials entry names, e.g. "localhost:18080".
		/// </summary>
		public string host { get { return "localhost:" + m_port; } }
		public UserStore store { get { return m_store; } }

		public void Start()
		{
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://localhost:" + m_port + "/");
			m_listener.Start();
			m_thread = new Thread(Run);
			m_thread.IsBackground = true;
			m_thread.Name = "GameServer";
			m_thread.Start();
			Log("listening on http://" + host + "/ajax/ (state: " + m_stateFolder + ")");
		}

		public void Stop()
		{
			if (m_listener == null)
			{
				return;
			}
			m_listener.Close();
			m_listener = null;
			m_thread.Join();
		}

		/// <summary>
		/// Sets a user's premium-currency balance. For a test's own setup only: no request can do this.
		/// </summary>
		public void SetGold(int userId, int gold)
		{
			lock (m_lock)
			{
				UserState user = m_store.Get(userId);
				user.gold = gold;
				m_store.Save(user);
			}
		}

		/// <summary>
		/// Puts a master in place of its data file (data/<name>.json), e.g. to run an event. For a test's own setup
		/// only: no request can do this.
		/// </summary>
		public void SetMaster(string name, JsonNode master)
		{
			lock (m_lock)
			{
				m_masters[name] = master;
			}
		}

		/// <summary>
		/// A master data file, read fresh on each call: the master SetMaster put in its place, else the state
		/// folder's data/<name>.json (a run's own masters, e.g. an event it runs), else the shipped data/<name>.json.
		/// </summary>
		public JsonNode Master(string name)
		{
			JsonNode master;
			if (m_masters.TryGetValue(name, out master))
			{
				return master.DeepClone();
			}
			string own = Path.Combine(m_stateFolder, "data", name + ".json");
			return JsonNode.Parse(File.ReadAllText(File.Exists(own) ? own : Path.Combine(m_dataFolder, name + ".json")));
		}

		public void Log(string text)
		{
			Console.WriteLine("[GameServer] " + text);
		}

		void Run()
		{
			HttpListener listener = m_listener;
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					Log("failed to answer " + ctx.Request.Url.AbsolutePath + ": " + e);
					try
					{
						ctx.Response.Abort();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string body;
			Request req;
			lock (m_lock)
			{
				req = new Request(this, ctx.Request);
				body = Answer(req);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			HttpListenerResponse res = ctx.Response;
			res.StatusCode = 200;
			res.ContentType = "application/json; charset=utf-8";
			if (req.newSession != null)
			{
				res.AddHeader("Set-Cookie", Request.COOKIE_NAME + "=" + req.newSession + "; path=/");
			}
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.Close();
		}

		string Answer(Request req)
		{
			Handler handler;
			if (req.api == null || !m_handlers.TryGetValue(req.api, out handler))
			{
				bool isLog = req.api != null && (req.api.StartsWith("/actionlog/") || req.api.StartsWith("/report/") || req.api == "/log/save");
				Log((isLog ? "log " : "unknown path ") + req.method + " " + req.path + " " + req.Describe());
				return req.isApi2 ? "{\"response\":null}" : "[]";
			}

			JsonNode response;
			int goldBefore = req.user != null ? req.user.gold : -1;
			string line = req.method + " " + req.api + " (user " + (req.user != null ? req.user.id : 0) + ") " + req.Describe(40);
			try
			{
				response = handler(req);
			}
			catch (ApiError e)
			{
				Log(line + " -> error " + e.code + " " + e.Message);
				return WriteError(req, e);
			}
			if (req.user != null)
			{
				m_store.Save(req.user);
			}
			string answer = response != null ? response.ToJsonString(JSON_OPTIONS) : "null";
			Log(line + " -> " + (answer.Length > 160 ? answer.Substring(0, 160) + "..." : answer));
			return req.isApi2 ? WriteEnvelope(req, response, null, req.user != null && req.user.gold != goldBefore) : WriteModel(req, response);
		}

		string WriteError(Request req, ApiError e)
		{
			if (req.isApi2)
			{
				JsonObject error = new JsonObject();
				error["type"] = (int)e.type;
				error["message"] = e.Message;
				error["id"] = e.code;
				return WriteEnvelope(req, null, error, false);
			}
			JsonObject model = e.model != null ? e.model : new JsonObject();
			model["error"] = new JsonArray(e.code.ToString(), e.Message);
			return WriteModel(req, model);
		}

		/// <summary>
		/// Stack A: the model as JSON with every backslash doubled (undone by the client's Regex.Unescape).
		/// </summary>
		string WriteModel(Request req, JsonNode model)
		{
			if (model == null)
			{
				return "[]";
			}
			return model.ToJsonString(JSON_OPTIONS).Replace("\\", "\\\\");
		}

		/// <summary>
		/// Stack B: {"response", "error", "p" (unaccepted presents), "m" (maintenance), "g" (the new balance, only when
		/// the request changed it)}.
		/// </summary>
		string WriteEnvelope(Request req, JsonNode response, JsonObject error, bool pushGold)
		{
			JsonObject envelope = new JsonObject();
			envelope["response"] = response;
			if (error != null)
			{
				envelope["error"] = error;
			}
			envelope["p"] = req.user != null && req.user.presents.Count > 0;
			envelope["m"] = false;
			if (pushGold)
			{
				envelope["g"] = req.user.gold;
			}
			return envelope.ToJsonString(JSON_OPTIONS);
		}
	}
}
