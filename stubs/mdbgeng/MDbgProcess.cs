// Stand-in for MDbg's MDbgProcess, its thread and breakpoint collections and its breakpoints. A test describes a debuggee:
// new MDbgProcess(pid), AddModule (with functions of one statement per line, see MDbgModule.cs) and AddThread (its entry
// function). MDbgEngine.Attach(pid) attaches to it; Go and the steps then run its threads statement by statement (calls,
// jumps, throws) on a thread of their own until a breakpoint, a finished step, an exception, AsyncStop or the end of the
// process stops them, and set the wait handle they returned. Breakpoints bind to the first statement at or after their line.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Microsoft.Samples.Debugging.MdbgEngine
{
    public class MDbgProcess
    {
        private static readonly ConcurrentDictionary<int, MDbgProcess> attachable = new ConcurrentDictionary<int, MDbgProcess>();
        private readonly object sync = new object();
        private readonly int processId;
        private MDbgOptions options;
        private ManualResetEvent stopped = new ManualResetEvent(true);
        private System.Threading.Thread run;
        private bool attachCompleted;
        private bool stopRequested;
        private bool killRequested;

        public MDbgProcess(int processId)
        {
            this.processId = processId;
            Breakpoints = new MDbgBreakpointCollection(this);
            attachable[processId] = this;
        }

        public event Action<MDbgModule> ModuleSymbolsUpdated;

        public List<MDbgModule> Modules { get; } = new List<MDbgModule>();
        public MDbgThreadCollection Threads { get; } = new MDbgThreadCollection();
        public MDbgBreakpointCollection Breakpoints { get; }
        public object StopReason { get; private set; }
        public bool IsAlive { get; private set; } = true;

        public MDbgModule AddModule(string name, string symbolFilename)
        {
            var module = new MDbgModule(name, symbolFilename);
            Modules.Add(module);
            return module;
        }

        public void AddThread(int id, MDbgFunction entry)
        {
            Threads.Items.Add(new MDbgThread(id, entry));
        }

        internal static MDbgProcess Attach(int processId, MDbgOptions options)
        {
            if (!attachable.TryRemove(processId, out var process))
            {
                throw new ArgumentException($"There is no process {processId} to attach to.");
            }
            process.options = options;
            process.attachCompleted = false;
            process.stopRequested = false;
            process.Threads.Active = process.Threads.Items.FirstOrDefault();
            return process;
        }

        public WaitHandle Go()
        {
            if (!attachCompleted)
            {
                attachCompleted = true;
                StopReason = new AttachCompleteStopReason();
                return stopped;
            }
            return Start(t => false);
        }

        public WaitHandle StepOver(bool stepNativeCode)
        {
            return Step((t, depth) => t.Frames.Count() <= depth);
        }

        public WaitHandle StepInto(bool stepNativeCode)
        {
            return Step((t, depth) => t.CurrentFrame.Function.Module.CorModule.JmcStatus);
        }

        public WaitHandle StepOut()
        {
            return Step((t, depth) => t.Frames.Count() < depth);
        }

        public WaitHandle AsyncStop()
        {
            lock (sync)
            {
                stopRequested = true;
                return stopped;
            }
        }

        public WaitHandle Kill()
        {
            lock (sync)
            {
                killRequested = true;
            }
            return run?.IsAlive == true ? stopped : Start(t => false);
        }

        public WaitHandle Detach()
        {
            AsyncStop();
            run?.Join();
            attachable[processId] = this;
            return new ManualResetEvent(true);
        }

        public MDbgValue ResolveExpression(string expression, MDbgFrame frame)
        {
            var match = Regex.Match(expression, @"^(?<root>[^.\[\]]+)(?<part>\.[^.\[\]]+|\[\d+\])*$");
            if (!match.Success)
            {
                throw new ArgumentException("Invalid expression: " + expression);
            }
            var root = match.Groups["root"].Value;
            var value = root == "$exception" ? frame.Thread.CurrentException
                : frame.Function.GetArguments(frame).Concat(frame.Function.GetActiveLocalVars(frame)).FirstOrDefault(v => v.Name == root);
            foreach (Capture part in match.Groups["part"].Captures)
            {
                value = part.Value[0] == '.'
                    ? value?.GetMember(part.Value.Substring(1))
                    : value?.GetArrayItems(int.MaxValue).ElementAtOrDefault(int.Parse(part.Value.Trim('[', ']')));
            }
            return value ?? throw new ArgumentException($"'{expression}' names nothing in {frame.Function.FullName}.");
        }

        private WaitHandle Step(Func<MDbgThread, int, bool> done)
        {
            var thread = Threads.Active;
            var depth = thread?.Frames.Count() ?? 0;
            return Start(t => t == thread && done(t, depth));
        }

        private WaitHandle Start(Func<MDbgThread, bool> stepDone)
        {
            var handle = new ManualResetEvent(false);
            lock (sync)
            {
                stopped = handle;
            }
            run = new System.Threading.Thread(() => Run(stepDone, handle)) { IsBackground = true };
            run.Start();
            return handle;
        }

        private void Run(Func<MDbgThread, bool> stepDone, ManualResetEvent handle)
        {
            object reason = null;
            while (reason == null)
            {
                System.Threading.Thread.Sleep(1);
                lock (sync)
                {
                    if (killRequested || Threads.Items.Count == 0)
                    {
                        IsAlive = false;
                        reason = new ProcessExitedStopReason();
                    }
                    else if (stopRequested)
                    {
                        reason = new AsyncStopStopReason();
                    }
                    foreach (var thread in Threads.Items.ToList())
                    {
                        if (reason != null)
                        {
                            break;
                        }
                        reason = Execute(thread, stepDone);
                        if (reason != null)
                        {
                            Threads.Active = thread;
                        }
                    }
                    if (reason != null)
                    {
                        StopReason = reason;
                        stopRequested = false;
                    }
                }
            }
            handle.Set();
        }

        private object Execute(MDbgThread thread, Func<MDbgThread, bool> stepDone)
        {
            var frame = thread.CurrentFrame;
            if (frame == null)
            {
                thread.CurrentFrame = new MDbgFrame(thread, thread.Entry, null);
                return Arrive(thread, stepDone);
            }
            var statement = frame.Statement;
            if (statement.Calls?.Statements.Count > 0)
            {
                thread.CurrentFrame = new MDbgFrame(thread, statement.Calls, frame);
                return Arrive(thread, stepDone);
            }
            if (statement.Throws != null)
            {
                if (thread.CurrentException == null)
                {
                    thread.CurrentException = new MDbgValue("$exception", statement.Throws);
                    if (options.StopOnException)
                    {
                        return new ExceptionThrownStopReason();
                    }
                }
                if (!statement.Caught)
                {
                    // nothing catches it: the process ends when it goes on
                    killRequested = true;
                    return options.StopOnUnhandledException ? new UnhandledExceptionThrownStopReason() : null;
                }
                thread.CurrentException = null;
            }
            return Advance(thread, stepDone);
        }

        private object Advance(MDbgThread thread, Func<MDbgThread, bool> stepDone)
        {
            var frame = thread.CurrentFrame;
            var statements = frame.Function.Statements;
            var next = frame.Statement.JumpsTo is int line ? statements.FindIndex(s => s.Line == line) : frame.Index + 1;
            if (next < statements.Count)
            {
                frame.Index = next;
                return Arrive(thread, stepDone);
            }
            thread.CurrentFrame = frame.NextUp;
            if (thread.CurrentFrame != null)
            {
                return Advance(thread, stepDone);
            }
            Threads.Items.Remove(thread);
            if (Threads.Active == thread)
            {
                Threads.Active = null;
            }
            return null;
        }

        private object Arrive(MDbgThread thread, Func<MDbgThread, bool> stepDone)
        {
            if (stepDone(thread))
            {
                return new StepCompleteStopReason();
            }
            return Breakpoints.IsBoundAt(thread.CurrentFrame) ? new BreakpointHitStopReason() : null;
        }
    }

    public class MDbgThreadCollection : IEnumerable
    {
        internal List<MDbgThread> Items { get; } = new List<MDbgThread>();

        public MDbgThread Active { get; internal set; }
        public bool HaveActive => Active != null;

        public MDbgThread GetThreadFromThreadId(int id)
        {
            return Items.SingleOrDefault(t => t.Id == id);
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class MDbgBreakpointCollection : IEnumerable
    {
        private readonly MDbgProcess process;
        private readonly List<MDbgBreakpoint> items = new List<MDbgBreakpoint>();

        internal MDbgBreakpointCollection(MDbgProcess process)
        {
            this.process = process;
        }

        public MDbgBreakpoint CreateBreakpoint(string fileName, int lineNumber)
        {
            var target = process.Modules
                .Where(m => m.SymbolFilename != null)
                .SelectMany(m => m.Functions)
                .Where(f => string.Equals(f.SourcePath, fileName, StringComparison.OrdinalIgnoreCase))
                .SelectMany(f => f.Statements.Select((s, i) => new { Function = f, Index = i, s.Line }))
                .Where(x => x.Line >= lineNumber)
                .OrderBy(x => x.Line)
                .FirstOrDefault();
            var location = new BreakpointLineNumberLocation(fileName, target?.Line ?? lineNumber);
            var breakpoint = new MDbgBreakpoint(items, location, target?.Function, target?.Index ?? -1);
            lock (items)
            {
                items.Add(breakpoint);
            }
            return breakpoint;
        }

        internal bool IsBoundAt(MDbgFrame frame)
        {
            lock (items)
            {
                return items.Any(b => b.Function == frame.Function && b.Index == frame.Index);
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (items)
            {
                return items.ToList().GetEnumerator();
            }
        }
    }

    public class MDbgBreakpoint
    {
        private readonly List<MDbgBreakpoint> owner;

        internal MDbgBreakpoint(List<MDbgBreakpoint> owner, BreakpointLineNumberLocation location, MDbgFunction function, int index)
        {
            this.owner = owner;
            Location = location;
            Function = function;
            Index = index;
        }

        public BreakpointLineNumberLocation Location { get; }
        internal MDbgFunction Function { get; }
        internal int Index { get; }

        public void Delete()
        {
            lock (owner)
            {
                owner.Remove(this);
            }
        }
    }

    public class BreakpointLineNumberLocation
    {
        public BreakpointLineNumberLocation(string fileName, int lineNumber)
        {
            FileName = fileName;
            LineNumber = lineNumber;
        }

        public string FileName { get; }
        public int LineNumber { get; }
    }
}
