/*
 * Sends typed API calls through one serialized RequestQueue and turns each reply body into an
 * ApiResponse. Dummy-response APIs are answered at once. All others show the connect panel, queue
 * a form body, and on reply parse the text in a second coroutine while m_workingLock is held.
 * Reply flags for maintenance, presents and gold are applied before the caller's callback, and
 * OnError is told of each failure first. The returned YieldInstruction ends only after that
 * callback has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Drarivan.Networking
{
    public class ApiRequester : SingletonBehaviour<ApiRequester>
    {
        static Logger logger = new Logger("networking.api");

        /// <summary>
        /// True from queueing until parsing ends: the queue covers the wait for the server, and the
        /// lock covers the parse coroutine, which can outlast the queue entry.
        /// </summary>
        public bool isWorking
        {
            get { return m_queue.isWorking || m_workingLock.isLocked; }
        }

        /// <summary>
        /// Convenience overload that drops the response headers from the callback.
        /// </summary>
        public YieldInstruction Request<T>(Api api, Action<Error, T> callback)
        {
            return Request(api, delegate (Error e, T t, Dictionary<string, string> w)
                {
                    callback(e, t);
                }
            );
        }

        public YieldInstruction Request<T>(Api api, Action<Error, T, Dictionary<string, string>> callback)
        {
            // Each call gets the next context number, which tags its log lines and its HTTP entry;
            // the first request gets 1.
            m_context++;
            return StartCoroutine(_RequestWeak<T>(api, callback, m_context));
        }

        IEnumerator _RequestWeak<T>(Api api, Action<Error, T, Dictionary<string, string>> callback, int context)
        {
            yield return StartCoroutine(_Request(api, callback, context, 0f));
        }

        /// <summary>
        /// The params are always serialized into a single "data" form field, but null is returned
        /// when the API has no post params, so no body is sent.
        /// </summary>
        byte[] CreateRequestParams(Api api)
        {
            WWWForm wwwForm = new WWWForm();
            string data = JSONSerializer.Serialize(api.GetPostParams());
            wwwForm.AddField("data", data);
            return (!api.HasPostParams()) ? null : wwwForm.data;
        }

        IEnumerator _Request<T>(Api api, Action<Error, T, Dictionary<string, string>> callback, int context, float delay)
        {
            // Dummy responses skip the queue, the panel and OnError, and call back synchronously
            // with null headers; the object must cast to T or this throws.
            if (api is IHasDummyResponse)
            {
                callback(Error.None, (T)(api as IHasDummyResponse).GetDummyResponse(), null);
                yield break;
            }

            var logger = ApiRequester.logger.Prefix(context);

            if (Application.isEditor)
            {
                string log = string.Empty;
                var postParams = api.GetPostParams();
                foreach (var key in postParams.Keys)
                {
                    log += string.Format("{0}:{1}\n", key, postParams[key]);
                }
            }

            Error error = null;
            WWW www = null;

            // Set by whichever callback path finishes; the closing loop polls it, so the
            // coroutine, and with it the caller's yield, ends only after the callback.
            bool isDone = false;
            UIController.SetNetworkConnectPanel(true);

            m_queue.Request(api.GetURL(), CreateRequestParams(api), delegate (Error e, WWW w)
            {
                www = w;
                error = e;

                // Transport failures such as a timeout or an HTTP error arrive here with no body
                // to parse; the caller gets default(T) and null headers.
                if (error != null && error.hasError)
                {
                    OnError.SafeInvoke(error);
                    callback(error, default(T), null);
                    isDone = true;
                    UIController.SetNetworkConnectPanel(false);
                    return;
                }

                // Text and headers are copied out now because HTTPEntry.Finish disposes the WWW as
                // soon as this delegate returns, while the parse coroutine may resume frames
                // later.
                string text = www.text;

                var headers = www.responseHeaders;

                // The queue frees its slot once this delegate returns, so the lock keeps isWorking
                // true while parsing, which may wait on api.waitSignal for several frames.
                m_workingLock.Lock();
                StartCoroutine(TryParseResponse<T>(api, text, headers, context,
                    delegate (ApiResponse<T> response, Exception ex)
                    {
                        m_workingLock.Unlock();
                        isDone = true;

                        // A null response means deserialization threw; the caller is told here
                        // and the connect panel is hidden before returning.
                        if (response == null)
                        {
                            Error exception = Error.CreateFailedToDeserialize(ex).AssignCode(ClientErrorCode.FAILED_TO_DESERIALIZE_API_RESPONSE);
                            logger.Error("{0}, {1}", exception, api);
                            OnError.SafeInvoke(exception);
                            callback(exception, default(T), null);
                            UIController.SetNetworkConnectPanel(false);
                            return;
                        }
                        else if (response.error.hasError)
                        {
                            // A server-side error is logged and broadcast but does not stop
                            // processing; the caller still receives it together with the payload
                            // and headers.
                            logger.Error("{0}, {1}", response.error, api);
                            OnError.SafeInvoke(response.error);
                        }

                        if (response != null)
                        {
                            if (response.hasMaintenance)
                            {
                                // SaveDataのメンテナンスフラグを立てる

                                SaveDataMaintenance.nowMaintenance = true;
                            }

                            if (response.hasPresent)
                            {
                                UIController.SetPresentIconVisibility(true);
                            }

                            // updateGold is true only when the reply carried a "g" value other
                            // than -1; for example, g:250 passes 250 to UpdateRuby.
                            if (response.updateGold)
                            {
                                PlayerController.UpdateRuby(response.gold);
                            }
                        }
                        else
                        {
                            callback(Error.CreateUnknown("API Requester", ex).AssignCode(ClientErrorCode.COULD_NOT_PARSE_RESPONSE), default(T), null);
                            UIController.SetNetworkConnectPanel(false);
                            return;
                        }

                        callback(response.error, response.response, headers);
                        UIController.SetNetworkConnectPanel(false);
                        return;
                    })
                );
                return;
            },
            delay, context);

            while (!isDone)
                yield return 0;
        }

        /// <summary>
        /// Waits while the API's waitSignal is set, then deserializes; the callback runs exactly
        /// once, with a null response and the exception on failure.
        /// </summary>
        IEnumerator TryParseResponse<T>(Api api, string text, Dictionary<string, string> responseHeader, int context, Action<ApiResponse<T>, Exception> callback)
        {
            Exception exception = null;
            ApiResponse<T> ret = null;

            while (api.waitSignal) yield return 0;

            try
            {
                ret = JSONSerializer.Deserialize<ApiResponse<T>>(text);
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionDebugger, then reported through the callback
                // instead of being rethrown.
                ExceptionDebugger.DetectUnsupportedException(ex);
                ret = null;
                exception = ex;
            }

            if (exception != null)
            {
                logger.Prefix(context).Error("exception: {0}", exception);
            }

            callback(ret, exception);
        }

        int m_context = 0;
        /// <summary>
        /// Hook invoked for transport, deserialization and server-reported errors, each time before
        /// the request's own callback.
        /// </summary>
        public Action<Error> OnError;

        RequestQueue m_queue = new RequestQueue("API");
        Locker m_workingLock = new Locker().SetLabel("ApiRequester");

        Type[] m_timeAdjustMask;

        public void SetTimeAdjustMask(Type[] apis)
        {
            m_timeAdjustMask = apis;
        }

        public void ClearTimeAdjustMask()
        {
            m_timeAdjustMask = null;
        }
    }
}
