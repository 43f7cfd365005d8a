/*
 * Top-level Add... entry. Execute does nothing and CanExecute always returns true, so it acts as
 * the always-enabled parent of the submenu commands that CodeFolderNode attaches.
 */
using RalneRa.IDE.Library.Resources;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	public class AddCommand : ContextCommand
	{
		public override string Text => "Add...";

		public override object Image => ResourcesHelperIDE.AddFileUri;

		public override void Execute(object parameter)
		{
		}

		public override bool CanExecute(object parameter)
		{
			return true;
		}
	}
}
