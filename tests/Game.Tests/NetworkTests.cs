/*
 * A background thread serves an HttpListener at the LOCAL credential's host. Each request is
 * recorded into m_Received and answered with the next reply a test queued through Reply, so a test
 * queues one reply for each send it expects before it makes the request. The constructor starts
 * the listener, then builds the network components on one object and steps once. StepUntil then
 * pumps engine frames while the listener thread answers. Closing the listener in Dispose makes the
 * blocked GetContext throw, which ends Serve through its empty catches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Drarivan;
using Drarivan.Networking;
using UnityEngine;
using Xunit;

/// <summary>
/// The client's two request stacks against a plain HTTP listener that stands where Credentials'
/// LOCAL entry points: the form API (HTTPRequest2, flat BaseModel replies, the session cookie) and
/// the typed API (an Api&lt;T&gt; through ApiRequester, data={json} and the {response, error}
/// envelope). The listener answers with the replies each test queues and records what came in.
/// Also the save the game keeps on the device (SaveDataManager), which the backups send.
/// </summary>
public class NetworkTests : IDisposable
{
	/// <summary>
	/// One request as the listener got it; the headers keep one value per name.
	/// </summary>
	private class Received
	{
		public string method;
		public string path;
		public string body;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
	}

	private readonly HttpListener m_Listener = new HttpListener();
	/// <summary>
	/// Each tuple is a status code, a body, and a Set-Cookie value or null; this queue's lock also
	/// guards m_Received, since both are shared with the listener thread.
	/// </summary>
	private readonly Queue<Tuple<int, string, string>> m_Replies = new Queue<Tuple<int, string, string>>();
	private readonly List<Received> m_Received = new List<Received>();
	private readonly Thread m_Thread;

	public NetworkTests()
	{
		Credentials.Credential local = Credentials.GetCredential(Credentials.HostType.LOCAL);
		// HttpListener needs each prefix to end with a slash.
		m_Listener.Prefixes.Add("http://" + local.host + "/");
		m_Listener.Start();
		m_Thread = new Thread(Serve);
		// A background thread does not keep the process alive while it blocks in GetContext.
		m_Thread.IsBackground = true;
		m_Thread.Start();

		EngineHost.Reset();
		GameObject network = new GameObject("Network");
		// The components are added while the object is inactive, so their Awake runs on activation
		// with all four present; one step then runs their Start.
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		EngineHost.Step();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Listener.Close();
	}

	private void Reply(int status, string body, string setCookie = null)
	{
		lock (m_Replies)
		{
			m_Replies.Enqueue(Tuple.Create(status, body, setCookie));
		}
	}

	private void Serve()
	{
		try
		{
			while (true)
			{
				HttpListenerContext context = m_Listener.GetContext();
				Received received = new Received();
				received.method = context.Request.HttpMethod;
				received.path = context.Request.Url.AbsolutePath;
				received.body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				foreach (string key in context.Request.Headers.AllKeys)
				{
					received.headers[key] = context.Request.Headers[key];
				}
				Tuple<int, string, string> reply;
				lock (m_Replies)
				{
					m_Received.Add(received);
					// The request is recorded and its reply is taken under one lock, so
					// m_Received.Count equals the number of replies used.
					reply = m_Replies.Dequeue();
				}
				context.Response.StatusCode = reply.Item1;
				if (reply.Item3 != null)
				{
					context.Response.Headers.Add("Set-Cookie", reply.Item3);
				}
				byte[] bytes = Encoding.UTF8.GetBytes(reply.Item2);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}
		catch (HttpListenerException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Frames are stepped every 5 ms for up to 10000 ms; the final assert fails the test if the
		// condition never held.
		while (!done() && watch.ElapsedMilliseconds < 10000)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	private static string Form(string body)
	{
		// Decoding turns %-escapes and plus signs back into text, so a body is compared as plain
		// text such as lv=3&exp=40&money=500.
		return WebUtility.UrlDecode(body);
	}

	[Fact]
	public void FormRequest_ParsesTheModel_KeepsTheSessionAndReadsErrorsInTheBody()
	{
		// As WebRequest.SaveUserParamater sends it.
		Reply(200, "{\"my\":{\"id\":12,\"gold\":345}}", "sid=abc123; path=/; HttpOnly");
		UserMyModel saved = null;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/save/param", global::HTTP.MakePostParams2("lv", "3", "exp", "40", "money", "500"), result => saved = result);
		StepUntil(() => saved != null);

		// The form API puts /ajax before the given path and sends no X-Api header.
		Assert.Equal("POST", m_Received[0].method);
		Assert.Equal("/ajax/save/param", m_Received[0].path);
		Assert.Equal("lv=3&exp=40&money=500", Form(m_Received[0].body));
		Assert.Equal(NetworkNative.getApv(), m_Received[0].headers["X-Apv"]);
		Assert.False(m_Received[0].headers.ContainsKey("X-Api"));
		Assert.Equal(ErrorCode.NON_ERROR, saved.GetErrorCode());
		Assert.Equal(12, saved.my.id);
		Assert.Equal(345, saved.my.gold);

		// The next request carries the session; a refusal comes back in the body as [code, message].
		Reply(200, "{\"error\":[\"" + (int)ErrorCode.ERR_GOLD_LACK_GOLD + "\",\"not enough gold\"]}");
		UseRubyModel spent = null;
		Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", global::HTTP.MakePostParams2("type", "buy_animal", "amount", "5"), result => spent = result);
		StepUntil(() => spent != null);

		// Only the cookie's name and value come back; the path and HttpOnly attributes from the
		// first reply are not sent.
		Assert.Equal("sid=abc123", m_Received[1].headers["Cookie"]);
		Assert.True(spent.IsError());
		Assert.Equal(ErrorCode.ERR_GOLD_LACK_GOLD, spent.GetErrorCode());
		Assert.Equal("not enough gold", spent.GetErrorMessage());
	}

	[Fact]
	public void TypedRequest_PostsItsParamsAsJson_AndReadsTheEnvelope()
	{
		Reply(200, "{\"response\":{\"logger\":true,\"user\":{"
			+ "\"data\":{\"version\":2,\"common\":\"{\\\"version\\\":1}\",\"islands\":[{\"islandId\":1,\"data\":\"{}\"}]},"
			+ "\"setting\":{\"useNotify\":true,\"useStopper\":false,\"useFamilySafety\":true}}},\"p\":false,\"m\":false}");

		// As GameController logs an existing account in.
		Drarivan.Models.Apis.Login login = new Drarivan.Models.Apis.Login(true);
		login.SetWaitSignal(false);
		Error error = null;
		Drarivan.Models.Apis.Responses.Login data = null;
		login.RequestWithRetry((e, d) =>
		{
			error = e;
			data = d;
		});
		// The callback gets an Error object on success too, so the wait is on error being set, and
		// hasError is checked afterwards.
		StepUntil(() => error != null);

		Assert.Equal("/ajax/user/login", m_Received[0].path);
		Assert.Equal("data={\"force\":true}", Form(m_Received[0].body));
		Assert.Equal("2", m_Received[0].headers["X-Api"]);
		Assert.False(error.hasError);
		Assert.True(data.logger);
		Assert.Equal(2, data.user.data.version);
		// common arrives as a JSON string inside the JSON and is kept as that text, not parsed.
		Assert.Equal("{\"version\":1}", data.user.data.common);
		Assert.Equal(1, data.user.data.GetIslands()[0].islandId);
		Assert.True(data.user.setting.useFamilySafety);
	}

	[Fact]
	public void TypedRequest_ServerErrorIsPassedOn_TransportErrorIsRetried()
	{
		Reply(200, "{\"response\":null,\"error\":{\"type\":" + (int)ErrorType.CRITICAL + ",\"message\":\"locked out\",\"id\":42}}");
		Error error = null;
		new Drarivan.Models.Apis.LockTravelerMail(5).Request((e, d) => error = e);
		StepUntil(() => error != null);

		Assert.Equal("data={\"userTravelNyaMessageId\":5}", Form(m_Received[0].body));
		Assert.True(error.hasCriticalError);
		Assert.Equal("locked out", error.message);
		// The error id 42 comes back as the code text "[42]".
		Assert.Equal("[42]", error.code);

		// Two failed sends, then the answer: RequestWithRetry reports only the last outcome.
		Reply(503, "busy");
		Reply(503, "busy");
		Reply(200, "{\"response\":{}}");
		int calls = 0;
		error = null;
		Drarivan.Models.Null response = null;
		new Drarivan.Models.Apis.LockTravelerMail(5).RequestWithRetry((e, d) =>
		{
			calls++;
			error = e;
			response = d;
		}, 3, 0, 30);
		StepUntil(() => error != null);

		// There are four requests: the earlier LockTravelerMail send, plus three sends here, two
		// answered with 503 and the last with 200; the callback ran once.
		Assert.Equal(4, m_Received.Count);
		Assert.Equal(1, calls);
		Assert.False(error.hasError);
		Assert.NotNull(response);
	}

	[Fact]
	public void TypedRequest_AnUnreadableReply_IsReportedOnce()
	{
		// A proxy's page instead of the envelope: the caller hears of it once, as an error.
		Reply(200, "<html>Service Unavailable</html>");
		int calls = 0;
		Error error = null;
		new Drarivan.Models.Apis.LockTravelerMail(5).Request((e, d) =>
		{
			calls++;
			error = e;
		});
		StepUntil(() => error != null);
		// One more frame is stepped after the first report, so a second call would have raised
		// calls to 2.
		EngineHost.Step();

		Assert.True(error.hasError);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void SaveData_IsKeptAcrossLoads_AndABrokenSaveFallsBackToTheLastGoodOne()
	{
		GameObject player = new GameObject("Player");
		player.SetActive(false);
		// ItemList is set while the player object is inactive, so it is there when the component
		// starts.
		player.AddComponent<PlayerController>().m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
		player.SetActive(true);

		// A first start, then a later one.
		SaveDataManager.Load(0, true);
		SaveDataManager.GetSaveData().m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 4, y = 7, item = (int)ItemList.WHEAT });
		SaveDataManager.Save();
		// Loading again must read the wheat placed at (4, 7) back from what Save stored.
		SaveDataManager.Load(-1);

		Assert.Equal((int)ItemList.WHEAT, SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP)[new Vector2Int(4, 7)]);
		Assert.Equal(MAP_TYPE.FIRST_MAP, PlayerController.sInstance.GetMapType());
		Assert.Null(SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP));

		// The stored text gets broken: the load fails, and GameController marks the save dirty.
		foreach (string key in new List<string>(SaveDataManager.GetAllSaveData().Keys))
		{
			PlayerPrefs.SetString(key, "{");
		}
		Assert.ThrowsAny<Exception>(() => SaveDataManager.Load(-1));
		SaveDataManager.LoadFinishFlag = false;
		SaveDataManager.SetDirty();

		// This load must still find the wheat at (4, 7) after every stored value became "{".
		SaveDataManager.Load(-1);
		Assert.Equal((int)ItemList.WHEAT, SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP)[new Vector2Int(4, 7)]);
	}
}
