/*
 * Gives callers an IRalneRaLogger at once while NLog is still being set up. Each instance starts
 * out pointing at a BufferedLogger that queues messages, and a continuation on the NLog init task
 * swaps in a RealLogger over an NLog logger. The swap and the replay of queued messages both run
 * under the shared key lock, and the BufferedLogger takes the same lock before each write, so a
 * message is either queued before the replay or forwarded after it. After the swap, calls go
 * straight to NLog with no locking.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using RalneRa.Apps.Contract;
using RalneRa.Logging;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Thingie.WPF;

namespace RalneRa.XLL.Logging
{
    /// <summary>
    /// A logger wrapper that can buffer logs until the inner logger becomes available. Meant to be used when we want an instance of a logger but NLog is still initializing. MarshalByRef.
    /// </summary>
    class BackgroundLogger : MBRO, IRalneRaLogger
    {
        /// <summary>
        /// Replaced with a real logger after NLog has been initialized
        /// </summary>
        IRalneRaLogger currentLogger;

        /// <summary>
        /// Kept after the swap so that the continuation can replay its queue.
        /// </summary>
        BufferedLogger bufferedLogger;
        /// <summary>
        /// Lock shared with the BufferedLogger, and it guards the swap, the replay and every
        /// buffered write.
        /// </summary>
        object key = new object();
        public BackgroundLogger(Task nlogInitTask, string name)
        {
            this.currentLogger = bufferedLogger = new BufferedLogger(key);

            // ContinueWith runs whether the init task succeeded or faulted, so the real logger is
            // installed in both cases.
            nlogInitTask.ContinueWith(t =>
            {
                lock (key)
                {
                    // The assignment is made inside the lock, so a call that still reaches the
                    // buffer waits for the replay to end and then forwards directly, and message
                    // order is kept.
                    currentLogger = new RealLogger(LogManager.GetLogger(name));
                    bufferedLogger.Complete(currentLogger);
                }
            });
        }

        public void Debug(string v)
        {
            currentLogger.Debug(v);
        }

        public void Error(string v)
        {
            currentLogger?.Error(v);
        }

        public void Error(string v, Exception ex)
        {
            currentLogger.Error(v, ex);
        }

        public void Info(string v)
        {
            currentLogger.Info(v);
        }

        public void Trace(string v)
        {
            currentLogger.Trace(v);
        }

        public void Warn(string v)
        {
            currentLogger.Warn(v);
        }

        private class RealLogger : IRalneRaLogger
        {
            private readonly NLog.ILogger logger;

            public RealLogger(NLog.ILogger logger)
            {
                this.logger = logger;
            }

            public void Debug(string v) => logger.Debug(v);
            public void Error(string v) => logger.Error(v);
            /// <summary>
            /// NLog takes the exception before the message, so the arguments are swapped here.
            /// </summary>
            public void Error(string v, Exception ex) => logger.Error(ex, v);
            public void Info(string v) => logger.Info(v);
            public void Trace(string v) => logger.Trace(v);
            public void Warn(string v) => logger.Warn(v);
        }

        /// <summary>
        /// Queues calls until Complete supplies the real logger and forwards them after that, and
        /// every method takes the lock shared with the outer class.
        /// </summary>
        class BufferedLogger : IRalneRaLogger
        {
            IRalneRaLogger realLogger { get; set; }
            Queue<BufferedMessage> bufferedMessages = new Queue<BufferedMessage>();
            private readonly object key;
            private bool completed;

            public BufferedLogger(object key)
            {
                this.key = key;
            }

            /// <summary>
            /// Called while the outer continuation already holds the key lock, so no write can
            /// enqueue while the queue is replayed in arrival order.
            /// </summary>
            public void Complete(IRalneRaLogger realLogger)
            {
                this.realLogger = realLogger;
                foreach (var item in bufferedMessages)
                {
                    switch (item.Level)
                    {
                        case Level.Debug:
                            realLogger.Debug(item.Message);
                            break;
                        case Level.Error:
                            // Error entries replay through the two-argument overload, and for
                            // Error(string) the stored exception is null.
                            realLogger.Error(item.Message, item.Exception);
                            break;
                        case Level.Info:
                            realLogger.Info(item.Message);
                            break;
                        case Level.Trace:
                            realLogger.Trace(item.Message);
                            break;
                        case Level.Warn:
                            realLogger.Warn(item.Message);
                            break;
                        default:
                            break;
                    }
                }
                // Set only after the replay, so writes that were waiting on the lock go straight
                // to the real logger and do not land behind it in the queue.
                completed = true;
            }

            /// <summary>
            /// Before Complete the message is stored with its level, and after it the message is
            /// forwarded directly.
            /// </summary>
            public void Debug(string v)
            {
                lock (key)
                {
                    if (completed)
                        realLogger.Debug(v);
                    else
                        bufferedMessages.Enqueue(new BufferedMessage(v, Level.Debug));
                }
            }

            public void Error(string v)
            {
                lock (key)
                {
                    if (completed)
                        realLogger.Error(v);
                    else
                        bufferedMessages.Enqueue(new BufferedMessage(v, Level.Error));
                }
            }

            public void Error(string v, Exception ex)
            {
                lock (key)
                {
                    if (completed)
                        realLogger.Error(v, ex);
                    else
                        bufferedMessages.Enqueue(new BufferedMessage(v, Level.Error, ex));
                }
            }

            public void Info(string v)
            {
                lock (key)
                {
                    if (completed)
                        realLogger.Info(v);
                    else
                        bufferedMessages.Enqueue(new BufferedMessage(v, Level.Info));
                }
            }

            public void Trace(string v)
            {
                lock (key)
                {
                    if (completed)
                        realLogger.Trace(v);
                    else
                        bufferedMessages.Enqueue(new BufferedMessage(v, Level.Trace));
                }
            }

            public void Warn(string v)
            {
                lock (key)
                {
                    if (completed)
                        realLogger.Warn(v);
                    else
                        bufferedMessages.Enqueue(new BufferedMessage(v, Level.Warn));
                }
            }

            /// <summary>
            /// One queued call: its text, its level and, for errors, the optional exception.
            /// </summary>
            private class BufferedMessage
            {
                public BufferedMessage(string message, Level level, Exception exception = null)
                {
                    this.Message = message;
                    this.Level = level;
                    this.Exception = exception;
                }

                public string Message { get; set; }
                public Level Level { get; set; }
                public Exception Exception { get; set; }
            }

            /// <summary>
            /// Levels the buffer can hold, and Complete maps each one back to its logger method.
            /// </summary>
            private enum Level
            {
                Debug, Error, Info, Trace, Warn
            }
        }
    }
}
