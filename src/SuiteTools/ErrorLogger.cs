/*
 * Writes tagged messages to Trace listeners, each stamped with the local time in sortable format.
 * Exceptions are written as their ToString text.
 */
using System;
using System.Diagnostics;

namespace Common.SuiteTools
{
    public static class ErrorLogger
    {
        public static void Log(string tag, Exception exception)
        {
            Log(tag, exception.ToString());
        }

        public static void Log(string tag, string message)
        {
            Trace.WriteLine($"{DateTime.Now:s} [{tag}] {message}");
        }
    }
}
