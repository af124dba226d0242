/*
 * Provides a static hook for reporting exceptions; its body does nothing with them.
 */
using System;

public class ExceptionDebugger
{
    public static void DetectUnsupportedException(Exception ex)
    {
    }

}
