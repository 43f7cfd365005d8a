/*
 * A command that is hidden and can never run; if executed anyway, it completes at once and does
 * nothing.
 */
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.XLL.Resources;

namespace RalneRa.XLL.UI.Commands
{
	internal class StartExecutionCommand : RalneRaCommand
	{
		public StartExecutionCommand(IDialogService dialogService) : base(dialogService)
		{
		}

		public override Bitmap Icon => Icons.Ribbon_Run_32;
		public override string Text => "Start";
		public override string ScreenTip => "Starts execution";
		public override string SuperTip => "Starts the execution of the runtime";
		public override bool IsVisible => false;
		/// <summary>
		/// With both IsVisible and CanExecute false, this command is inert whatever the base class
		/// does.
		/// </summary>
		public override bool CanExecute() => false;

		protected override Task DoExecuteAsync()
		{
			return Task.CompletedTask;
		}
	}
}
