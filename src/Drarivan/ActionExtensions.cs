/*
 * Extension methods that call a one- or two-argument Action only when it is set, so callers can
 * fire optional callbacks without their own null check.
 */
using System;

namespace Drarivan
{
    /// <summary>
    /// Invokes a callback only when one is set.
    /// </summary>
    public static class ActionExtensions
    {
        public static void SafeInvoke<T>(this Action<T> action, T arg)
        {
            // A null action is skipped silently, and the call simply does nothing.
            if (action != null)
            {
                action(arg);
            }
        }

        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }
    }
}
