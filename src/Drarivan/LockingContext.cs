/*
 * Gives each lock a handle whose Unlock releases the Locker at most once, so calling it again, or
 * unlocking a batch, cannot lower the count twice for one lock.
 */
using System.Collections.Generic;

namespace Drarivan
{
    /// <summary>
    /// Lockerとペアになるハンドル。Unlockすると一度だけ実行される
    /// </summary>
    public class LockingContext
    {
        private bool m_unlocked;
        private Locker m_locker;

        public LockingContext(Locker locker)
        {
            m_locker = locker;
        }

        public void Unlock()
        {
            if (m_unlocked)
            {
                return;
            }
            m_locker.Unlock();
            m_unlocked = true;
        }
    }

    static class LockingContextExtensions
    {
        /// <summary>
        /// Unlocks the handles in order; each handle's own flag skips any that were already
        /// released.
        /// </summary>
        public static void Unlock(this IEnumerable<LockingContext> contexts)
        {
            foreach (var context in contexts)
            {
                context.Unlock();
            }
        }
    }
}
