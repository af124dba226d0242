/*
 * Lets only one request at a time reach HTTP. Request enqueues an Entry and calls Tick, which
 * sends the next entry only while nothing is processing. The completion delegate runs the caller's
 * callback, then in a finally marks the entry finished, clears m_processing and ticks again, so a
 * throwing callback cannot stall the queue.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Drarivan.Networking
{
    public class RequestQueue
    {
        private class Entry
        {
            public string url;
            public byte[] postParams;
            public Action<Error, WWW> callback;
            public int context;
            public float delay;

            public bool finished { get; private set; }

            public Entry() { }

            public void Finish() { finished = true; }
        }

        public RequestQueue(string label)
        {
            m_label = label;
        }

        public bool isWorking
        {
            get
            {
                return m_processing || m_queue.Count > 0;
            }
        }

        public YieldInstruction Request(string url, byte[] postParams, Action<Error, WWW> callback, float delay, int context)
        {
            Entry entry = new Entry()
            {
                url = url,
                postParams = postParams,
                callback = callback,
                context = context,
                delay = delay,
            };

            // 実行待ちリストに積んでおく
            m_queue.Enqueue(entry);

            Tick();
            // The returned coroutine runs on the HTTP singleton and ends once this particular
            // entry has finished, not when the queue empties.
            return HTTP.Instance.StartCoroutine(WaitForComplete(entry));
        }

        IEnumerator WaitForComplete(Entry e)
        {
            while (!e.finished)
                yield return null;

            // Usually a no-op, since the completion delegate has already ticked, and Tick returns
            // at once while another entry is processing.
            Tick();
        }

        void Tick()
        {
            if (m_processing) return;

            if (m_queue.Count > 0)
            {
                var entry = m_queue.Dequeue();
                m_processing = true;
                // Entries go out in enqueue order: if B is queued while A is busy, B is dequeued
                // only from A's completion delegate.
                HTTP.Instance.Request(entry.url, entry.postParams, OnComplete(entry), entry.delay, entry.context);
            }
        }

        Action<Error, WWW> OnComplete(Entry entry)
        {
            return delegate (Error error, WWW www)
            {
                try
                {
                    if (entry.callback != null)
                    {
                        entry.callback(error, www);
                    }
                }
                finally
                {
                    entry.Finish();
                    m_processing = false;
                    Tick();
                }

            };
        }

        Queue<Entry> m_queue = new Queue<Entry>();
        bool m_processing = false;

        protected string m_label;
    }
}
