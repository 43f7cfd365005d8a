/*
 * Debugger command on F10 that steps to the next line of user code. It is enabled only while
 * Stopped and hidden when Detached.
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
    public class StepOverCommand : DebuggerCommandBase
    {
        public override KeyGesture KeyGesture => new KeyGesture(Key.F10);

        public override string Text => "Step over";

        public override string ScreenTip => "Step over";

        public override string SuperTip => "Attempts to step to the next line of user code.";

        public override Bitmap Icon => Icons.DebugStepOver;
        public override Uri ImageUri => ResourcesHelperIDE.DebugStepOverUri;

        /// <summary>
        /// A Running or Detached target disables stepping.
        /// </summary>
        protected override bool CheckCanExecute(TargetState state) => state == TargetState.Stopped;

        protected override void Execute(DebuggerVM debugger) => debugger.StepOverAsync();

        public StepOverCommand(DebuggerVM debugger, IDialogService dialogService) : base(debugger, dialogService)
        {
        }
    }
}
