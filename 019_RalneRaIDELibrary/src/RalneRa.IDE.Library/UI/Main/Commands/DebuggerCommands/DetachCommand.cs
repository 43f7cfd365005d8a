/*
 * Debugger command on Ctrl+Shift+A that detaches from the target. It is enabled in every attached
 * state, Running or Stopped, so it is enabled whenever it is visible.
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
    public class DetachCommand : DebuggerCommandBase
    {
        public override KeyGesture KeyGesture => new KeyGesture(Key.A, ModifierKeys.Control | ModifierKeys.Shift);

        public override string Text => "Detach";

        public override string ScreenTip => "Detach debugger";

        public override string SuperTip => "Detaches the debugger from the target process.";

        public override Bitmap Icon => Icons.DebugStop;
        public override Uri ImageUri => ResourcesHelperIDE.DebugStopUri;

        /// <summary>
        /// Uses the same test as the default visibility, so a visible Detach button is never
        /// disabled.
        /// </summary>
        protected override bool CheckCanExecute(TargetState state) => state != TargetState.Detached;

        protected override void Execute(DebuggerVM debugger) => debugger.DetachAsync();

        public DetachCommand(DebuggerVM debugger, IDialogService dialogService) : base(debugger, dialogService)
        {
        }
    }
}
