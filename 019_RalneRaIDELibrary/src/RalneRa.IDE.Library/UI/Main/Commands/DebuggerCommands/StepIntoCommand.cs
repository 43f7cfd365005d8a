/*
 * Debugger command on F11 that steps into the method at the current location. It is enabled only
 * while the target is Stopped and hidden when Detached.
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
    public class StepIntoCommand : DebuggerCommandBase
    {
        public override KeyGesture KeyGesture => new KeyGesture(Key.F11);

        public override string Text => "Step into";

        public override string ScreenTip => "Step into";

        public override string SuperTip => "Attempts to step into the method at the current location.";

        public override Bitmap Icon => Icons.DebugStepIn;
        public override Uri ImageUri => ResourcesHelperIDE.DebugStepInUri;

        /// <summary>
        /// Stepping requires a paused target, so the command is disabled while Running.
        /// </summary>
        protected override bool CheckCanExecute(TargetState state) => state == TargetState.Stopped;

        protected override void Execute(DebuggerVM debugger) => debugger.StepIntoAsync();

        public StepIntoCommand(DebuggerVM debugger, IDialogService dialogService) : base(debugger, dialogService)
        {
        }
    }
}
