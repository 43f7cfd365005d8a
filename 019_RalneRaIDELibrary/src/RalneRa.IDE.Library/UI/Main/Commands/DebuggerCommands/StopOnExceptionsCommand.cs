/*
 * A command that cycles the debugger's break-on-exceptions mode, bound to Ctrl+Alt+E, and shows
 * the current mode in its label, tips and icon. Each display property reads StopOnExceptions from
 * the stored DebuggerVM when it is accessed, and Execute advances that value and then calls
 * OnChanged.
 */
using RalneRa.Apps.Contract;
using RalneRa.Debugger;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;
using System;
using System.Drawing;
using System.Windows.Input;

namespace RalneRa.UI.Main.Commands.DebuggerCommands
{
    public class StopOnExceptionsCommand : DebuggerCommandBase
    {
        /// <summary>
        /// Kept so the display properties can read the mode; when it is null, every property falls
        /// to its last branch.
        /// </summary>
        private readonly DebuggerVM debugger;

        public override KeyGesture KeyGesture => new KeyGesture(Key.E, ModifierKeys.Control | ModifierKeys.Alt);
        public override string Text => debugger?.StopOnExceptions == StopOnExceptions.AllExceptions ? "Break on all except." : debugger?.StopOnExceptions == StopOnExceptions.UnhandledExceptions ? "Break on unh. except." : "Don't break on except.";

        public override string ScreenTip => debugger?.StopOnExceptions == StopOnExceptions.AllExceptions ? "Break on all exceptions" : debugger?.StopOnExceptions == StopOnExceptions.UnhandledExceptions ? "Break on unhandled exceptions only" : "Don't break on exceptions";

        /// <summary>
        /// Built from ScreenTip, so it always shows the same mode.
        /// </summary>
        public override string SuperTip => "Click to toggle break-on-exceptions mode. Current mode is: " + ScreenTip;

        public override Bitmap Icon => debugger?.StopOnExceptions == StopOnExceptions.AllExceptions ? Icons.BreakOnException : debugger?.StopOnExceptions == StopOnExceptions.UnhandledExceptions ? Icons.BreakOnUnhandledException : Icons.BreakOnNoExceptions;
        public override Uri ImageUri => debugger?.StopOnExceptions == StopOnExceptions.AllExceptions ? ResourcesHelperIDE.DebugStopOnAllExceptionsUri : debugger?.StopOnExceptions == StopOnExceptions.UnhandledExceptions ? ResourcesHelperIDE.DebugStopOnUnhandledExceptionsUri : ResourcesHelperIDE.DebugStopOnNoExceptionsUri;

        /// <summary>
        /// Enabled in every target state.
        /// </summary>
        protected override bool CheckCanExecute(TargetState state) => true;

        protected override void Execute(DebuggerVM debugger)
        {
            // Wraps the value from 2 back to 0: (2 + 1) % 3 = 0.
            debugger.StopOnExceptions = (StopOnExceptions)(((int)debugger.StopOnExceptions + 1) % 3);
            // Called after the new mode is stored, because every label and icon here is derived
            // from it.
            OnChanged();
        }

        public StopOnExceptionsCommand(DebuggerVM debugger, IDialogService dialogService) : base(debugger, dialogService)
        {
            this.debugger = debugger;
        }
    }
}
