using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Drarivan.Networking
{
    /// <summary>
    /// One typed server call. The subclass names its path with [EntryPoint] and its request
    /// fields with [PostParam]; ApiRequester sends them as the form field data={json} (a GET when
    /// there are none) and hands back the envelope's response.
    /// </summary>
    public abstract class Api
    {
        bool m_waitSignal = false;

        /// <summary>
        /// While true, ApiRequester holds the reply before parsing it.
        /// </summary>
        public bool waitSignal
        {
            get { return m_waitSignal; }
        }

        public void SetWaitSignal(bool wait)
        {
            m_waitSignal = wait;
        }

        /// <summary>
        /// scheme://apiHost plus the entry point's path, e.g. http://host/ajax/user/login.
        /// </summary>
        public string GetURL()
        {
            EntryPointAttribute entryPoint = TypeExtensions.GetCustomAttribute<EntryPointAttribute>(GetType());
            return Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + entryPoint.prefixedPartialUrl;
        }

        /// <summary>
        /// The [PostParam] fields by their names, with their current values.
        /// </summary>
        public IDictionary<string, object> GetPostParams()
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            for (Type t = GetType(); t != null && t != typeof(Api); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    PostParamAttribute attr = f.GetAttribute<PostParamAttribute>();
                    if (attr != null && !ret.ContainsKey(attr.name))
                    {
                        ret.Add(attr.name, f.GetValue(this));
                    }
                }
            }
            return ret;
        }

        public bool HasPostParams()
        {
            return GetPostParams().Count > 0;
        }
    }

    public abstract class Api<TResponse> : Api
    {
        public YieldInstruction Request(Action<Error, TResponse> callback)
        {
            return ApiRequester.Instance.Request<TResponse>(this, callback);
        }

        public YieldInstruction Request(Action<Error, TResponse, Dictionary<string, string>> callback)
        {
            return ApiRequester.Instance.Request<TResponse>(this, callback);
        }

        /// <summary>
        /// Sends again, after retryDelay seconds, when the request fails in transport (no reply or
        /// an HTTP error), at most retryCount more times and only while less than timeout seconds
        /// have passed since the first send. A reply carrying a server error is not retried. The
        /// callback runs once, with the last outcome.
        /// </summary>
        public void RequestWithRetry(Action<Error, TResponse> callback, int retryCount = 3, float retryDelay = 0f, float timeout = 30f)
        {
            ApiRequester.Instance.StartCoroutine(RetryRoutine(callback, retryCount, retryDelay, timeout));
        }

        IEnumerator RetryRoutine(Action<Error, TResponse> callback, int retryCount, float retryDelay, float timeout)
        {
            float start = Time.time;
            while (true)
            {
                Error error = null;
                TResponse response = default(TResponse);
                yield return Request(delegate (Error e, TResponse r)
                {
                    error = e;
                    response = r;
                });

                if (error != null && error.isWWWError && retryCount > 0 && Time.time - start < timeout)
                {
                    retryCount--;
                    if (retryDelay > 0f)
                    {
                        yield return new WaitForSeconds(retryDelay);
                    }
                    continue;
                }

                callback(error, response);
                yield break;
            }
        }
    }

    /// <summary>
    /// An Api that answers by itself: ApiRequester returns GetDummyResponse() at once, without the
    /// network.
    /// </summary>
    public interface IHasDummyResponse
    {
        object GetDummyResponse();
    }
}
