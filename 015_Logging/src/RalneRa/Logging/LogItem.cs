/*
 * Serializable log record whose Order is taken from a static counter at construction, so items are
 * numbered 1, 2, 3 in creation order across threads.
 */
using System;
using System.Threading;

namespace RalneRa.Logging
{
    [Serializable]
    public class LogItem
    {
        public LogItem()
        {
            Order = Interlocked.Increment(ref order);
        }

        public DateTime DateTime { get; set; }

        public long Order { get; set; }
        
        public string Message { get; set; }

        public int Level { get; set; }

        public object[] Parameters { get; set; }
        private static long order;
    }
}
