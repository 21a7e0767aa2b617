/*
 * Sends progress text to the System.Diagnostics trace listeners through one shared instance; the
 * second overload appends an elapsed time in milliseconds, so ("Draw", 12.5 ms) prints "Draw: 12.5
 * ms".
 */
using System;
using System.Diagnostics;

namespace Utilities.Log
{
    /// <summary>
    /// Writes progress lines to the trace listeners.
    /// </summary>
    public sealed class Logger
    {
        private static readonly Logger instance = new Logger();

        private Logger()
        {
        }

        public static Logger Instance
        {
            get { return instance; }
        }

        public void PrintLine(string text)
        {
            Trace.WriteLine(text);
        }

        public void PrintLine(string text, TimeSpan elapsed)
        {
            Trace.WriteLine(string.Format("{0}: {1} ms", text, elapsed.TotalMilliseconds));
        }
    }
}
