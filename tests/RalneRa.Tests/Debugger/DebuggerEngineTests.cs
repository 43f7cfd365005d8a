using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Samples.Debugging.MdbgEngine;
using RalneRa.Debugger;
using RalneRa.Tools;
using Xunit;

namespace RalneRa.Tests.Debugger
{
    // The debuggee is the MDbg stand-in's described process: Run loops over Print (a module without symbols), Add and an
    // iterator, as in Source.
    public class DebuggerEngineTests
    {
        private const string FilePath = @"C:\App\Program.cs";
        private static readonly string Source = string.Join("\n",
            "void Run(Order order)",
            "{",
            "    while (true)",
            "    {",
            "        Print(order);",
            "",
            "        Add(order, 2);",
            "        Sum(Numbers(3));",
            "    }",
            "}",
            "void Add(Order order, int count)",
            "{",
            "    order.Count += count;",
            "    Print(order);",
            "}",
            "IEnumerable<int> Numbers(int count)",
            "{",
            "    var total = count * 2;",
            "    yield return total;",
            "    yield return total + count;",
            "}");

        public class Order
        {
            public string Customer = "Contoso";
            public int[] Lines = { 3, 5 };
            public decimal Total = 12.5m;
            public int? Discount;
            public int? Shipped = 4;
            public int Count;
        }

        private IEnumerable<int> Numbers(int count)
        {
            var total = count * 2;
            yield return total;
            yield return total + count;
        }

        private void Debuggee(int processId)
        {
            var process = new MDbgProcess(processId);
            var print = process.AddModule("Lib.dll", null).AddFunction("Lib.Console.Print", null);
            var app = process.AddModule("App.dll", "App.pdb");
            var add = app.AddFunction("App.Program.Add", FilePath,
                new Statement(13, 5, 26), new Statement(14, 5, 18) { Calls = print });
            add.Arguments.AddRange(new[] { new MDbgValue("order", new Order()), new MDbgValue("count", 2) });
            add.Locals.Add(new MDbgValue("CS$1$0000", 0));
            var numbers = Numbers(3).GetEnumerator();
            numbers.MoveNext();
            var moveNext = app.AddFunction("App.Program+<Numbers>d__2.MoveNext", FilePath,
                new Statement(18, 5, 27), new Statement(19, 5, 24), new Statement(20, 5, 32));
            moveNext.Arguments.Add(new MDbgValue("this", numbers));
            var run = app.AddFunction("App.Program.Run", FilePath,
                new Statement(5, 9, 22) { Calls = print },
                new Statement(7, 9, 23) { Calls = add },
                new Statement(8, 9, 25) { Calls = moveNext },
                new Statement(9, 5, 6) { JumpsTo = 5 });
            process.AddThread(1, run);
        }

        private static async Task<DebuggerEngine> Attach(int processId, BreakpointStore store)
        {
            var engine = new DebuggerEngine();
            await engine.Attach(processId, new SourceFiles(), store);
            return engine;
        }

        private static async Task<string[]> Frames(DebuggerEngine engine)
        {
            return (await engine.GetFramesAsync(1))
                .Select(f => f.MethodName.Split('.').Last() + ":" + (Source.Substring(0, f.Position.StartPosition).Count(c => c == '\n') + 1))
                .ToArray();
        }

        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
            }
            Assert.True(condition());
        }

        [Fact]
        public async Task Store_breakpoints_are_set_on_attach_and_one_on_an_empty_line_moves_to_the_next_statement()
        {
            var store = new BreakpointStore(new Breakpoint(FilePath, 13));
            Debuggee(9101);
            var engine = await Attach(9101, store);

            store.Add(FilePath, 6);
            await Until(() => store.Breakpoints.Contains(new Breakpoint(FilePath, 7)));
            await engine.Resume();
            var first = await engine.GetFramesAsync(1);
            await engine.Resume();

            Assert.Equal(new[] { new Breakpoint(FilePath, 13), new Breakpoint(FilePath, 7) }, store.Breakpoints);
            Assert.Equal(Source.IndexOf("Add(order, 2);"), first.Single().Position.StartPosition);
            Assert.Equal("Add(order, 2);".Length, first.Single().Position.Length);
            Assert.Equal(StopReason.BreakpointHit, engine.StopReason);
            Assert.Equal(new[] { "Add:13", "Run:7" }, await Frames(engine));
        }

        [Fact]
        public async Task A_breakpoint_added_while_the_app_runs_stops_it_is_set_and_the_app_goes_on_to_it()
        {
            var store = new BreakpointStore();
            Debuggee(9102);
            var engine = await Attach(9102, store);
            var running = engine.Resume();

            store.Add(FilePath, 14);
            await running;
            await Until(() => engine.State == TargetState.Paused && engine.StopReason == StopReason.BreakpointHit);

            Assert.Equal(new[] { "Add:14", "Run:7" }, await Frames(engine));
        }

        [Fact]
        public async Task Attach_resume_step_into_over_out_break_and_detach()
        {
            var store = new BreakpointStore(new Breakpoint(FilePath, 7));
            Debuggee(9103);
            var engine = await Attach(9103, store);
            Assert.Equal(TargetState.Paused, engine.State);

            await engine.Resume();
            await engine.StepIntoAsync();
            var into = await Frames(engine);
            await engine.StepOverAsync();
            var over = await Frames(engine);
            await engine.StepOutAsync();
            Assert.Equal(StopReason.StepComplete, engine.StopReason);
            var outOf = await Frames(engine);
            store.ToggleBreakpointAt(FilePath, 7);
            var running = engine.Resume();
            Assert.Equal(TargetState.Running, engine.State);
            await engine.BreakAsync();
            await running;
            var stopReason = engine.StopReason;
            await engine.DetachAsync();

            Assert.Equal(new[] { "Add:13", "Run:7" }, into);
            Assert.Equal(new[] { "Add:14", "Run:7" }, over);
            Assert.Equal(new[] { "Run:8" }, outOf);
            Assert.Equal(StopReason.Break, stopReason);
            Assert.Equal(1, engine.Threads.Single().Id);
            Assert.Equal(TargetState.Detached, engine.State);
        }

        [Fact]
        public async Task Stopping_on_unhandled_exceptions_passes_caught_ones_and_shows_the_unhandled_one()
        {
            var debuggee = new MDbgProcess(9104);
            var fail = debuggee.AddModule("App.dll", "App.pdb").AddFunction("App.Program.Fail", FilePath,
                new Statement(3, 5, 10) { Throws = new FormatException(), Caught = true },
                new Statement(4, 5, 10) { Throws = new InvalidOperationException("Boom") });
            debuggee.AddThread(1, fail);
            var engine = await Attach(9104, new BreakpointStore());
            engine.StopOnExceptions = StopOnExceptions.Unhandled;

            await engine.Resume();
            var exception = engine.Exception;
            var stopReason = engine.StopReason;
            await engine.Resume();

            Assert.Equal(StopReason.UnhandledException, stopReason);
            Assert.Equal("System.InvalidOperationException", exception.TypeName);
            Assert.StartsWith("System.InvalidOperationException: Boom", exception.DisplayValue);
            Assert.Equal(TargetState.Detached, engine.State);
        }

        [Fact]
        public async Task Autos_list_arguments_and_locals_and_the_hoisted_ones_of_an_iterator()
        {
            var store = new BreakpointStore(new Breakpoint(FilePath, 13), new Breakpoint(FilePath, 18));
            Debuggee(9105);
            var engine = await Attach(9105, store);

            await engine.Resume();
            var add = await engine.GetLocalsAsync(1, 0);
            await engine.Resume();
            var iterator = await engine.GetLocalsAsync(1, 0);

            Assert.Equal(new[] { "order", "count=2" }, add.Select(v => v.IsComplex ? v.Name : v.Name + "=" + v.DisplayValue));
            Assert.Equal(new[] { "count=3", "this", "total=6" }, iterator.Select(v => v.IsComplex ? v.Name : v.Name + "=" + v.DisplayValue));
            Assert.Equal("this.<total>5__1", iterator.Last().Path);
        }

        [Fact]
        public async Task Watch_values_resolve_expressions_children_nullables_and_decimals()
        {
            Debuggee(9106);
            var engine = await Attach(9106, new BreakpointStore(new Breakpoint(FilePath, 13)));
            await engine.Resume();

            var values = (await engine.ResolveAsync(new[] { "order.Lines[1]", "order.Total", "order.Discount", "order.Shipped", "order.Nothing" }, 1, 0)).ToArray();
            var order = await engine.ResolveAsync("order", 1, 0);
            var lines = (await order.GetChildValuesAsync()).Single(v => v.Name == "Lines");

            Assert.Equal(new[] { "5", 12.5m.ToString(), "<null>", "4", "<invalid expression>" }, values.Select(v => v.DisplayValue));
            Assert.Equal(new[] { "Customer", "Lines", "Total", "Discount", "Shipped", "Count" }, (await order.GetChildValuesAsync()).Select(v => v.Name));
            Assert.Equal(new[] { "order.Lines[0]=3", "order.Lines[1]=5" }, (await lines.GetChildValuesAsync()).Select(v => v.Path + "=" + v.DisplayValue));
        }

        // The program's own stores are 030's FileBreakpointsCollection and the project's source files; until they are built,
        // these smallest ones stand in for them.
        private class BreakpointStore : IBreakpointStore
        {
            private readonly List<Breakpoint> breakpoints;

            public BreakpointStore(params Breakpoint[] breakpoints)
            {
                this.breakpoints = breakpoints.ToList();
            }

            public IEnumerable<Breakpoint> Breakpoints
            {
                get { lock (breakpoints) return breakpoints.ToList(); }
            }

            public event EventHandler<BreakpointEventArgs> BreakpointAdded;
            public event EventHandler<BreakpointEventArgs> BreakpointRemoved;

            public void Add(string path, int line)
            {
                var breakpoint = new Breakpoint(path, line);
                lock (breakpoints) breakpoints.Add(breakpoint);
                BreakpointAdded?.Invoke(this, new BreakpointEventArgs(breakpoint));
            }

            public void Remove(Breakpoint b)
            {
                lock (breakpoints) breakpoints.Remove(b);
                BreakpointRemoved?.Invoke(this, new BreakpointEventArgs(b));
            }

            public void ClearAllBreakpoints()
            {
                Breakpoints.ToList().ForEach(Remove);
            }
        }

        private class SourceFiles : ISourceFileStore
        {
            public Option<SourceFile> TryGetSourceFile(string path)
            {
                return path == FilePath ? new SourceFile(path, () => Source) : (Option<SourceFile>)None.Value;
            }
        }
    }
}
