// Stand-in for the missing part of the social SDK (namespace Facebook.Unity; the rest is in src/Facebook/Unity):
// FB, AccessToken, the result interfaces and InitDelegate. There is no sign-in service behind it: it initialises,
// nobody is ever logged in, and every login and request is answered at once with an error result.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public class AccessToken
	{
		// The signed-in user's token; null while nobody is logged in (always, here).
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}

	public static class FB
	{
		private const string NOT_LOGGED_IN = "Not logged in: no sign-in service is available";

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Answer(callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Answer(callback);
		}

		public static void LogOut()
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
		{
			Answer(callback);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback);
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
			string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Answer(callback);
		}

		public static class Mobile
		{
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				Answer(callback);
			}
		}

		private static void Answer<T>(FacebookDelegate<T> callback) where T : IResult
		{
			if (callback != null)
			{
				callback((T)(IResult)new ErrorResult(NOT_LOGGED_IN));
			}
		}

		// The answer to every request: an error, with nothing else in it.
		private sealed class ErrorResult : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppLinkResult
		{
			private readonly string m_error;

			public ErrorResult(string error)
			{
				m_error = error;
			}

			public string Error { get { return m_error; } }
			public string RawResult { get { return "{\"error\":\"" + m_error + "\"}"; } }
			public string RequestID { get { return null; } }
			public IEnumerable<string> To { get { return new string[0]; } }
			public string Url { get { return null; } }
			public string TargetUrl { get { return null; } }
			public string Ref { get { return null; } }
			public IDictionary<string, object> Extras { get { return new Dictionary<string, object>(); } }
		}
	}
}
