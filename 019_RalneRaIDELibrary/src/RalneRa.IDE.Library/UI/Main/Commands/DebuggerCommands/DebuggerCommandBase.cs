/*
 * Base for debugger commands, driven entirely by the debugger view model's State. Enablement and
 * visibility are worked out from State on each query. A PropertyChanged subscription calls
 * OnChanged when State changes, so bound UI asks again. Subclasses supply only the state rules and
 * a synchronous action.
 */
using RalneRa.Common.UI;
using RalneRa.Debugger;
using RalneRa.IDE.Library;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.DebuggerCommands
{
    public abstract class DebuggerCommandBase : RalneRaCommand
    {
        private readonly DebuggerVM debuggerVM;
        protected DebuggerVM DebuggerVM => debuggerVM;

        public abstract KeyGesture KeyGesture { get; }

        /// <summary>
        /// Evaluated fresh on each call, so it always reflects the current state.
        /// </summary>
        public override bool CanExecute() => CheckCanExecute(debuggerVM.State);

        public override bool IsVisible => CheckIsVisible(debuggerVM.State);

        protected abstract bool CheckCanExecute(TargetState state);
        /// <summary>
        /// By default a command is shown for any state except Detached.
        /// </summary>
        protected virtual bool CheckIsVisible(TargetState state) => state != TargetState.Detached;

        protected abstract void Execute(DebuggerVM debugger);

        /// <summary>
        /// The action runs synchronously and an already completed task is returned, so the base
        /// never waits on the debugger.
        /// </summary>
        protected override Task DoExecuteAsync()
        {
            Execute(debuggerVM);
            return Task.CompletedTask;
        }

        public DebuggerCommandBase(DebuggerVM debuggerVM, IDialogService dialogService) : base(dialogService)
        {
            this.debuggerVM = debuggerVM;
            this.debuggerVM.PropertyChanged += Debugger_PropertyChanged;
        }

        private void Debugger_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State changes trigger a refresh; other property changes on the view model are
            // ignored.
            if (e.PropertyName == nameof(DebuggerVM.State))
            {
                OnChanged();
            }
        }
    }
}
