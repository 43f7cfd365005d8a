/*
 * Debugger command on Shift+F11 that steps out to the caller. It is enabled only while Stopped and
 * hidden when Detached, like the other step commands.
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
    public class StepOutCommand : DebuggerCommandBase
    {
        public override KeyGesture KeyGesture => new KeyGesture(Key.F11, ModifierKeys.Shift);

        public override string Text => "Step out";

        public override string ScreenTip => "Step out";

        public override string SuperTip => "Attempts to step out into the next line of the calling function.";

        public override Bitmap Icon => Icons.DebugStepOut;
        public override Uri ImageUri => ResourcesHelperIDE.DebugStepOutUri;

        /// <summary>
        /// Disabled while Running, because stepping only applies to a paused target.
        /// </summary>
        protected override bool CheckCanExecute(TargetState state) => state == TargetState.Stopped;

        protected override void Execute(DebuggerVM debugger) => debugger.StepOutAsync();

        public StepOutCommand(DebuggerVM debugger, IDialogService dialogService) : base(debugger, dialogService)
        {
        }
    }
}
