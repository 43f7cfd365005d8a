/*
 * Debugger command on Ctrl+B that pauses the target. It is enabled only while the target is
 * running, and shown whenever a debugger is attached.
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
    public class BreakCommand : DebuggerCommandBase
    {
        public override KeyGesture KeyGesture => new KeyGesture(Key.B, ModifierKeys.Control);

        public override string Text => "Break";

        public override string ScreenTip => "Stop the target process";

        public override string SuperTip => "Stops execution of the target process and allows inspecting its current state.";

        public override Bitmap Icon => Icons.DebugPause;
        public override Uri ImageUri => ResourcesHelperIDE.DebugPauseUri;

        /// <summary>
        /// Pausing is only offered from Running; Stopped and Detached both disable it.
        /// </summary>
        protected override bool CheckCanExecute(TargetState state) => state == TargetState.Running;

        protected override void Execute(DebuggerVM debugger) => debugger.BreakAsync();

        /// <summary>
        /// Matches the base rule: hidden only when Detached, so it stays visible but disabled while
        /// Stopped.
        /// </summary>
        protected override bool CheckIsVisible(TargetState state) => state != TargetState.Detached;

        public BreakCommand(DebuggerVM debugger, IDialogService dialogService) : base(debugger, dialogService)
        {
        }
    }
}
