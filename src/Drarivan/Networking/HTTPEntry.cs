/*
 * Runs each HTTP call as a Unity WWW with shared headers and reports back through a callback.
 * HTTP.Request wraps the call in an HTTPEntry, queues it and drains the queue at once, starting
 * one coroutine per entry, so HTTP itself runs entries side by side. Each coroutine starts the
 * download, waits out any delay, then polls for up to 30 seconds. On completion it stores any new
 * cookie and reports success or a server error; otherwise it reports a timeout. Finish disposes
 * the WWW right after the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Drarivan.Networking
{
    class HTTPEntry
    {
        static Logger logger = new Logger("networking.http");
        static string packageName = null;

        public string url;
        public WWW www { get; private set; }
        public byte[] postParams { get; private set; }
        public Dictionary<string, string> header { get; private set; }
        public bool finished { get; private set; }
        public int context;

        public float delay;

        public Action<Error, WWW> callback;

        public HTTPEntry(string url, byte[] postParams, float delay, int context, Action<Error, WWW> callback)
        {
            this.url = url;
            this.postParams = postParams;
            // Headers, including the cookie, are fixed when the entry is built, not when its
            // download starts.
            this.header = CreateHeader();
            this.delay = delay;
            this.context = context;
            this.callback = callback;
        }

        public void Start()
        {
            www = new WWW(this.url, postParams, header);
        }

        /// <summary>
        /// finished is set before the callback, and the finally disposes the WWW even if the
        /// callback throws, so callbacks must read text and headers synchronously.
        /// </summary>
        public void Finish(bool succeeded)
        {
            finished = true;

            try
            {
                if (!succeeded)
                {
                    callback.SafeInvoke(Error.CreateUnknown(www.error).AssignCode(ClientErrorCode.TIME_OUT), www);
                    return;
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    callback.SafeInvoke(Error.None, www);
                }
                else
                {
                    logger.Prefix(context).Error("url=" + url + ", error=" + www.error);
                    callback.SafeInvoke(Error.CreateUnknown(www.error).AssignCode(ClientErrorCode.RECEIVE_ERROR_FROM_SERVER), www);
                }
            }
            finally
            {
                if (www != null)
                {
                    www.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the headers sent with every request; when API logging is on, the cookie is masked
        /// as "***" in both log lines, so its value is not written out here.
        /// </summary>
        static Dictionary<string, string> CreateHeader()
        {
            Dictionary<string, string> header = new Dictionary<string, string>();

            var cookie = CookieManager.GetCookie();
            header.Add("Cookie", cookie);

            header.Add("Accept-Language", "ja");
            header.Add("X-Apv", NetworkNative.getApv());
            header.Add("X-Api", "2");
            if(DebugFunction.m_LogAPIResponse){
                Debug.Log("[Network]HTTPEntry.CreateHeader: GetCookie=" + (string.IsNullOrEmpty(cookie) ? string.Empty : "***"));

                var loggedHeader = new Dictionary<string, string>(header);
                loggedHeader["Cookie"] = "***";
                string headerMapString = "[Network]HTTPEntry.CreateHeader: header=" + DebugFunction.GetMapString(loggedHeader);
                Debug.Log(headerMapString);
            }
            
            return header;
        }
    }

    public class HTTP : SingletonBehaviour<HTTP>
    {
        static Logger logger = new Logger("networking.http");
        public const string tokenHeader = "X-Token";
        public const string bundleNameHeader = "X-BundleName";
        public const string apvHeader = "X-Apv";
        public const string apiHeader = "X-Api";
        public const string adminHeader = "X-Admin";

        Queue<HTTPEntry> m_entries = new Queue<HTTPEntry>();

        public void Request(string url, byte[] postParams, Action<Error, WWW> callback, float delay, int context)
        {
            HTTPEntry entry = new HTTPEntry(url, postParams, delay, context, callback);
            m_entries.Enqueue(entry);
            // Drains the queue immediately, so the request starts in this frame rather than at the
            // next Update.
            Update();
        }

        void Update()
        {
            while (m_entries.Count > 0)
            {
                HTTPEntry e = m_entries.Dequeue();
                StartCoroutine(ProcessEntry(e));
            }
        }

        IEnumerator ProcessEntry(HTTPEntry e)
        {
            e.Start();

            // The download is already under way here; the delay only postpones when the 30-second
            // window starts.
            if (e.delay > 0)
                yield return new WaitForSeconds(e.delay);

            float start = Time.time;
            // Time.time follows the game's time scale, so the timeout is counted in scaled
            // seconds.
            while (!e.www.isDone && Time.time - start < 30)
                yield return 0;

            if (e.www.isDone)
            {
                // The cookie is stored before Finish, so any entry created from within the
                // callback already carries it.
                UpdateCookie(e.www, e.context);
                UpdateUserInfoHeaders(e.www);
                e.Finish(true);
            }
            else
            {
                e.Finish(false);
            }
        }

        void UpdateCookie(WWW www, int context)
        {
            if (www.responseHeaders.ContainsKey("SET-COOKIE"))
            {
                // An invalid cookie is only logged; the stored cookie stays as it was.
                if (CookieManager.IsValidCookie(www.responseHeaders["SET-COOKIE"]))
                {
                    CookieManager.SetCookie(www.responseHeaders["SET-COOKIE"]);
                }
                else
                {
                    logger.Prefix(context).Error("is invalid cookie format\trowCookie=" + www.responseHeaders["SET-COOKIE"]);
                }
            }
        }

        void UpdateUserInfoHeaders(WWW www)
        {
        }
    }
}
