/*
 * Times operations by handle from one shared instance: Add starts a stopwatch and hands back a new
 * handle, and Elapse returns that stopwatch's time and forgets it. Both lock the dictionary, so
 * handle numbers and entries stay consistent across threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Utilities.Time
{
    /// <summary>
    /// Stopwatches by handle: Add starts one, Elapse reads and releases it.
    /// </summary>
    public sealed class Timer
    {
        private static readonly Timer instance = new Timer();
        private readonly Dictionary<int, Stopwatch> stopwatches = new Dictionary<int, Stopwatch>();
        private int next_handle = 0;

        private Timer()
        {
        }

        public static Timer Instance
        {
            get { return instance; }
        }

        public int Add()
        {
            lock (stopwatches)
            {
                // Handles count up from zero and are never reused.
                int handle = next_handle++;
                stopwatches.Add(handle, Stopwatch.StartNew());
                return handle;
            }
        }

        public TimeSpan Elapse(int handle)
        {
            lock (stopwatches)
            {
                // A handle never issued, or already elapsed, makes the indexer throw
                // KeyNotFoundException, so each handle can be read once.
                Stopwatch stopwatch = stopwatches[handle];
                stopwatches.Remove(handle);
                return stopwatch.Elapsed;
            }
        }
    }
}
