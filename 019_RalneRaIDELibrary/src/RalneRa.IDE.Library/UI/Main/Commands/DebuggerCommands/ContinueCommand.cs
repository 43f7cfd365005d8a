/*
 * Debugger command on F5 that resumes a paused target. It is enabled only while Stopped;
 * visibility comes from the base rule, so it is hidden only when Detached.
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
    public class ContinueCommand : DebuggerCommandBase
    {
        public override KeyGesture KeyGesture => new KeyGesture(Key.F5);

        public override string Text => "Continue";

        public override string ScreenTip => "Continue execution";

        public override string SuperTip => "Resumes the execution of the target process";

        public override Bitmap Icon => Icons.DebugContinue;
        public override Uri ImageUri => ResourcesHelperIDE.DebugContinueUri;

        /// <summary>
        /// Resuming only makes sense from Stopped, so it is disabled while Running.
        /// </summary>
        protected override bool CheckCanExecute(TargetState state) => state == TargetState.Stopped;

        protected override void Execute(DebuggerVM debugger) => debugger.Resume();

        public ContinueCommand(DebuggerVM debugger, IDialogService dialogService) : base(debugger, dialogService)
        {
        }
    }
}
