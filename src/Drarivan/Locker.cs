/*
 * Counts nested locks and fires OnStateChanged only when the count crosses between zero and
 * non-zero, that is on the first Lock and on the last matching Unlock. Exceptions from the handler
 * are caught and logged, so they never leave Lock or Unlock.
 */
using System;

namespace Drarivan
{
    public class Locker
    {
        static Logger logger = new Logger("locker");
        private string m_label;
        public event Action OnStateChanged;
        private int m_cnt;

        public Locker()
        {
            m_label = "DEFAULT";
            OnStateChanged = () => { };
        }
        public Locker(Action handler)
        {
            m_label = "DEFAULT";
            OnStateChanged = () => { };
            // This replaces the no-op handler. A null handler makes Invoke throw a
            // NullReferenceException, which its catch block logs.
            OnStateChanged = handler;
        }

        /// <summary>
        /// ラベルをつける
        /// </summary>
        public Locker SetLabel(string label)
        {
            m_label = label;
            return this;
        }

        private void Invoke()
        {
            try
            {
                OnStateChanged();
            }
            catch (Exception exception)
            {
                ExceptionDebugger.DetectUnsupportedException(exception);
                logger.Error("{0}", exception);
            }
        }

        /// <summary>
        /// ロックする
        /// </summary>
        public Locker Lock()
        {
            // Compares the lock state before and after the increment, so going from 0 to 1 fires
            // the handler and going from 1 to 2 does not.
            bool waserror = isLocked;
            m_cnt += 1;
            if (waserror != isLocked)
            {
                Invoke();
            }

            return this;
        }

        /// <summary>
        /// 解除する
        /// </summary>
        public void Unlock()
        {
            bool waserror = isLocked;
            m_cnt -= 1;
            // Extra unlocks stop at zero: from a count of 1, two Unlock calls fire the handler
            // once and leave the count at 0.
            if (m_cnt < 0)
            {
                m_cnt = 0;
            }
            if (waserror != isLocked)
            {
                Invoke();
            }
        }

        public int count
        {
            get
            {
                return m_cnt;
            }
        }

        /// <summary>
        /// 現在ロックされているかどうか
        /// </summary>
        public bool isLocked
        {
            get
            {
                return m_cnt > 0;
            }
        }
    }
}
