/*
 * Adds a ribbon command that creates a plain C# script through ConnectCommandBase's shared flow.
 * Unlike the custom C# command, it shows no configuration dialog, so the new script is used as
 * created.
 */
using RalneRa.Model;
using RalneRa.ProjectSystem;
using Torbenex.Client;
using System;
using System.Drawing;
using RalneRa.Apps.Contract;
using RalneRa.UI.Main.Commands.ConnectCommands;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands
{
	public class ConnectCSharpCommand : ConnectCommandBase
	{
		public override Uri ImageUri => ResourcesHelperIDE.RibbonCSharpUri;

		public override Bitmap Icon => global::RalneRa.IDE.Library.Resources.Icons.Ribbon_CSharp_32;
		public override string ScreenTip { get { return "New C# script"; } }
		public override string SuperTip { get { return "Creates a new interactive C# script that works with data from the current workbook."; } }
		public override string Text { get { return "C#"; } }

		public ConnectCSharpCommand(Workspace2 workspace, ProjectsSource projectsSource, LicenseManager licenseManager, IDialogService dialogService) : base(workspace, projectsSource, licenseManager, dialogService)
		{
		}

		/// <summary>
		/// Returns NewCSScript's result directly. No dialog runs, so the user has no step at which
		/// to decline the script.
		/// </summary>
		protected override InteractiveScript CreateScript(ProjectWithScripting module)
		{
			return module.NewCSScript();
		}
	}
}
