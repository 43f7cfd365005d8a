/*
 * Provides a command that is always visible and always enabled. When executed, it passes a fixed
 * feedback form address to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    public class LeaveFeedbackCommand : RalneRaCommand
    {
        public LeaveFeedbackCommand(IDialogService dialogService) :
            base(dialogService)
        {
        }

        public override Uri ImageUri => ResourcesHelperIDE.CommonFeedbackUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Common_Feedback_16;
        public override string Text => "Give feedback";
        public override string ScreenTip => "Have your say";
        public override string SuperTip => "Tell use what you think of RalneRa. What's good, what isn't, what would you like to see in the future?";

        public override bool IsVisible => true;

		public override bool CanExecute() { return true; }
		protected override Task DoExecuteAsync()
		{
			// The command does not wait for the started process. An already completed task is
			// returned at once.
			Process.Start("https://feedback.example/to/form");
			return Task.CompletedTask;
		}
	}
}
