using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Samples.Debugging.MdbgEngine;
using RalneRa.Debugger;
using RalneRa.IDE.Library;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.Tests.ProjectSystem;
using RalneRa.Tools.Sync;
using RalneRa.UI.Main;
using Xunit;

namespace RalneRa.Tests.Debugger
{
    // The debuggee is the MDbg stand-in's described process: Run loops over Print (a module without symbols), Add and an
    // iterator, as in Source, the code file Program.cs of the app's project (the build names documents by their item paths).
    [Collection("AppData")]
    public class DebuggerTests : IDisposable
    {
        private const string FilePath = "Program.cs";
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

        private readonly string root = Path.Combine(Path.GetTempPath(), "debugger-" + Guid.NewGuid().ToString("N"));
        private readonly ExtensionProjectsContainer projects;
        private readonly ProjectWithScripting project;
        private readonly CodeFile program;

        public DebuggerTests()
        {
            projects = ProjectSystemTests.NewContainer(Path.Combine(root, "Modules"));
            project = projects.NewProject("App");
            program = project.AddCodeFile(FilePath, Source);
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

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

        private void Debuggee(int processId, bool values = true)
        {
            var process = new MDbgProcess(processId);
            var print = process.AddModule("Lib.dll", null).AddFunction("Lib.Console.Print", null);
            var app = process.AddModule("App.dll", "App.pdb");
            var add = app.AddFunction("App.Program.Add", FilePath,
                new Statement(13, 5, 26), new Statement(14, 5, 18) { Calls = print });
            var numbers = Numbers(3).GetEnumerator();
            numbers.MoveNext();
            var moveNext = app.AddFunction("App.Program+<Numbers>d__2.MoveNext", FilePath,
                new Statement(18, 5, 27), new Statement(19, 5, 24), new Statement(20, 5, 32));
            if (values)
            {
                add.Arguments.AddRange(new[] { new MDbgValue("order", new Order()), new MDbgValue("count", 2) });
                add.Locals.Add(new MDbgValue("CS$1$0000", 0));
                moveNext.Arguments.Add(new MDbgValue("this", numbers));
            }
            var run = app.AddFunction("App.Program.Run", FilePath,
                new Statement(5, 9, 22) { Calls = print },
                new Statement(7, 9, 23) { Calls = add },
                new Statement(8, 9, 25) { Calls = moveNext },
                new Statement(9, 5, 6) { JumpsTo = 5 });
            process.AddThread(1, run);
        }

        private async Task<DebuggerEngine> Attach(int processId)
        {
            var engine = new DebuggerEngine();
            await engine.Attach(processId, project, project.BreakpointsStore);
            return engine;
        }

        // The IDE's debugger over its projects; Mono can't build WatchValue (its icons are WPF's), so the debuggee's paused
        // frames have no values when it runs through DebuggerVM, whose autos would wrap them.
        private DebuggerVM NewDebuggerVM(Action<string> shown)
        {
            var vm = new DebuggerVM(new ProjectsSource(projects, new NoWorkbooks(), null), new PassthroughSyncRunner());
            vm.PropertyChanged += (s, e) => shown(e.PropertyName);
            return vm;
        }

        private class NoWorkbooks() : WorkbookProjectsContainer(null, null, null, null, null, null, null, null, null);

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
        public async Task Breakpoints_toggled_on_a_code_files_lines_are_set_by_the_engine_and_one_on_an_empty_line_moves_to_the_next_statement()
        {
            var margin = new List<string>();
            program.Breakpoints.BreakpointAdded += (s, e) => margin.Add("+" + e.Location.Line);
            program.Breakpoints.BreakpointRemoved += (s, e) => margin.Add("-" + e.Location.Line);
            program.Breakpoints.ToggleBreakpointAt(13);
            Debuggee(9101);
            var engine = await Attach(9101);

            program.Breakpoints.ToggleBreakpointAt(6);
            await Until(() => program.Breakpoints.Breakpoints.Contains(new BreakpointLocation(7)));
            await engine.Resume();
            var first = await engine.GetFramesAsync(1);
            await engine.Resume();

            Assert.Equal(new[] { new Breakpoint(FilePath, 13), new Breakpoint(FilePath, 7) }, project.BreakpointsStore.Breakpoints);
            Assert.Equal(new[] { "+13", "+6", "-6", "+7" }, margin);
            Assert.Equal(Source.IndexOf("Add(order, 2);"), first.Single().Position.StartPosition);
            Assert.Equal("Add(order, 2);".Length, first.Single().Position.Length);
            Assert.Equal(StopReason.BreakpointHit, engine.StopReason);
            Assert.Equal(new[] { "Add:13", "Run:7" }, await Frames(engine));
        }

        [Fact]
        public async Task A_breakpoint_added_while_the_app_runs_stops_it_is_set_and_the_app_goes_on_to_it()
        {
            Debuggee(9102);
            var engine = await Attach(9102);
            var running = engine.Resume();

            program.Breakpoints.ToggleBreakpointAt(14);
            await running;
            await Until(() => engine.State == TargetState.Paused && engine.StopReason == StopReason.BreakpointHit);

            Assert.Equal(new[] { "Add:14", "Run:7" }, await Frames(engine));
        }

        [Fact]
        public async Task The_IDE_attaches_to_its_projects_app_runs_it_to_a_breakpoint_steps_into_over_out_breaks_and_detaches()
        {
            program.Breakpoints.ToggleBreakpointAt(7);
            Debuggee(9103, values: false);
            var shown = 0;
            var vm = NewDebuggerVM(property => shown += property == nameof(DebuggerVM.Autos) ? 1 : 0);
            var paused = new List<string>();
            vm.DebuggerPausedFirstChance += (s, e) => paused.Add(e == null ? "-" : e.Path + ":" + e.Method.Split('.').Last() + ":" + e.Line);

            await vm.Attach(9103, project.SourceRid);
            await Until(() => shown == 1);
            var atBreakpoint = Source.Substring(vm.Position.StartPosition, vm.Position.Length);
            await vm.StepIntoAsync();
            await Until(() => shown == 2);
            await vm.StepOverAsync();
            await Until(() => shown == 3);
            await vm.StepOutAsync();
            await Until(() => shown == 4);
            program.Breakpoints.ToggleBreakpointAt(7);
            var running = vm.Resume();
            var state = vm.State;
            await vm.BreakAsync();
            await running;
            await Until(() => shown >= 5);
            var stateOnBreak = vm.State;
            await vm.DetachAsync();

            Assert.Equal("Add(order, 2);", atBreakpoint);
            Assert.Equal(new[] { "Program.cs:Run:7", "Program.cs:Add:13", "Program.cs:Add:14", "Program.cs:Run:8" }, paused.Take(4));
            Assert.Equal(TargetState.Running, state);
            Assert.Equal(TargetState.Paused, stateOnBreak);
            Assert.Equal(TargetState.Detached, vm.State);
            Assert.Null(vm.Position);
        }

        [Fact]
        public async Task Stopping_on_exceptions_as_the_IDE_sets_it_shows_each_exception_it_stops_on()
        {
            var debuggee = new MDbgProcess(9104);
            var fail = debuggee.AddModule("App.dll", "App.pdb").AddFunction("App.Program.Fail", FilePath,
                new Statement(3, 5, 10) { Throws = new FormatException("Bad"), Caught = true },
                new Statement(4, 5, 10) { Throws = new InvalidOperationException("Boom") });
            debuggee.AddThread(1, fail);
            var shown = 0;
            var vm = NewDebuggerVM(property => shown += property == nameof(DebuggerVM.Autos) ? 1 : 0);
            vm.StopOnExceptions = StopOnExceptions.All;

            await vm.Attach(9104, project.SourceRid);
            await Until(() => shown == 1);
            var caught = vm.ExceptionVar;
            vm.StopOnExceptions = StopOnExceptions.Unhandled;
            await vm.Resume();
            await Until(() => shown == 2);
            var unhandled = vm.ExceptionVar;
            await vm.Resume();
            await Until(() => vm.State == TargetState.Detached && vm.ExceptionVar == null);

            Assert.StartsWith("System.FormatException: Bad", caught.DisplayValue);
            Assert.Equal("System.InvalidOperationException", unhandled.TypeName);
            Assert.StartsWith("System.InvalidOperationException: Boom", unhandled.DisplayValue);
        }

        [Fact]
        public async Task Autos_list_arguments_and_locals_and_the_hoisted_ones_of_an_iterator()
        {
            program.Breakpoints.ToggleBreakpointAt(13);
            program.Breakpoints.ToggleBreakpointAt(18);
            Debuggee(9105);
            var engine = await Attach(9105);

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
            program.Breakpoints.ToggleBreakpointAt(13);
            Debuggee(9106);
            var engine = await Attach(9106);
            await engine.Resume();

            var values = (await engine.ResolveAsync(new[] { "order.Lines[1]", "order.Total", "order.Discount", "order.Shipped", "order.Nothing" }, 1, 0)).ToArray();
            var order = await engine.ResolveAsync("order", 1, 0);
            var lines = (await order.GetChildValuesAsync()).Single(v => v.Name == "Lines");

            Assert.Equal(new[] { "5", 12.5m.ToString(), "<null>", "4", "<invalid expression>" }, values.Select(v => v.DisplayValue));
            Assert.Equal(new[] { "Customer", "Lines", "Total", "Discount", "Shipped", "Count" }, (await order.GetChildValuesAsync()).Select(v => v.Name));
            Assert.Equal(new[] { "order.Lines[0]=3", "order.Lines[1]=5" }, (await lines.GetChildValuesAsync()).Select(v => v.Path + "=" + v.DisplayValue));
        }
    }
}
