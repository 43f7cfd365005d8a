using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Debugger;
using RalneRa.IDE.Library;
using RalneRa.ProjectSystem;
using RalneRa.Runtime.Client;
using RalneRa.UI.Panes.Watch;
using Thingie.WPF;

namespace RalneRa.UI.Main
{
    /// <summary>The debugger session of the IDE: attaches the engine to the app's process with the project's source files and
    /// breakpoints, and shows each pause (state, exception, autos, watches) on the UI thread.</summary>
    public class DebuggerVM : ChangeNotifierBase
    {
        private readonly ProjectsSource projectsSource;
        private readonly ISyncRunner syncRunner;
        private DebuggerEngine engine;
        private StopOnExceptions stopOnExceptions = StopOnExceptions.Unhandled;

        public DebuggerVM(ProjectsSource projectsSource, ISyncRunner syncRunner)
        {
            this.projectsSource = projectsSource;
            this.syncRunner = syncRunner;
        }

        public event EventHandler<DebuggerPausedLocation> DebuggerPausedFirstChance;

        public TargetState State => engine?.State ?? TargetState.Detached;

        public StopOnExceptions StopOnExceptions
        {
            get => stopOnExceptions;
            set
            {
                stopOnExceptions = value;
                if (engine != null)
                    engine.StopOnExceptions = value;
                OnPropertyChanged(nameof(StopOnExceptions));
            }
        }

        public VarValue ExceptionVar { get; private set; }

        /// <summary>The statement the debugger paused on, null while running or detached.</summary>
        public SourcePosition Position { get; private set; }

        public ObservableCollection<WatchValue> Autos { get; private set; } = new ObservableCollection<WatchValue>();

        /// <summary>Attaches to the app's process with its project's code files and breakpoints, and lets the app run on.</summary>
        public async Task Attach(int processId, Rid sourceLocation)
        {
            var project = projectsSource.GetAllProjects().First(p => p.SourceRid.StoreName == sourceLocation.StoreName && p.SourceRid.Path == sourceLocation.Path);
            engine = new DebuggerEngine { StopOnExceptions = stopOnExceptions };
            engine.StateChanged += (s, e) => syncRunner.Enqueue(OnEngineStateChanged, false);
            await engine.Attach(processId, project, project.BreakpointsStore);
            _ = engine.Resume();
        }

        private async void OnEngineStateChanged()
        {
            OnPropertyChanged(nameof(State));
            Position = null;
            OnPropertyChanged(nameof(Position));
            ExceptionVar = State == TargetState.Paused ? engine.Exception : null;
            OnPropertyChanged(nameof(ExceptionVar));
            var thread = engine?.Threads.FirstOrDefault(t => t.IsActive);
            if (State != TargetState.Paused || thread == null)
                return;
            var frame = (await engine.GetFramesAsync(thread.Id)).First();
            var position = frame.Position;
            DebuggerPausedFirstChance?.Invoke(this, position == null ? null
                : new DebuggerPausedLocation(position.File.Path, position.File.Text.GetLocation(position.StartPosition).Item1, frame.MethodName));
            if (State != TargetState.Paused)
                return;
            Position = position;
            OnPropertyChanged(nameof(Position));
            Autos = new ObservableCollection<WatchValue>((await frame.GetLocalsAsync()).Select(v => new WatchValue(v, false)));
            OnPropertyChanged(nameof(Autos));
        }

        public async Task<WatchValue> WatchExpressionAsync(string expression)
        {
            var thread = engine.Threads.First(t => t.IsActive);
            return new WatchValue(await engine.ResolveAsync(expression, thread.Id, 0), true, expression);
        }

        public Task BreakAsync() => engine.BreakAsync();

        public Task Resume() => engine.Resume();

        public Task StepIntoAsync() => engine.StepIntoAsync();

        public Task StepOverAsync() => engine.StepOverAsync();

        public Task StepOutAsync() => engine.StepOutAsync();

        public async Task DetachAsync()
        {
            await engine.DetachAsync();
            engine = null;
            ExceptionVar = null;
            Position = null;
            Autos = new ObservableCollection<WatchValue>();
            OnPropertyChanged(nameof(State));
            OnPropertyChanged(nameof(Position));
            OnPropertyChanged(nameof(ExceptionVar));
            OnPropertyChanged(nameof(Autos));
        }
    }

    /// <summary>The debugger's states as the IDE's panes name them.</summary>
    public static class DebuggerState
    {
        public const TargetState Disconnected = TargetState.Detached;
    }
}
