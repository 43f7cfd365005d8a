/*
 * Builds the code explorer's root nodes once, when the object is constructed, from the containers
 * of the projects source. Each extension container becomes an extension-modules root, and each
 * workbook container becomes a workbook root.
 */
using System;
using System.Collections.Generic;
using Thingie.WPF;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.IDE.Library;
using RalneRa.Tools;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.Model;
using RalneRa.Services;
using RalneRa.ProjectSystem.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Panes.CodeExplorer
{
	public class CodeExplorerVM : ChangeNotifierBase
	{
		public IEnumerable<NodeVM> Nodes { get; set; }

		public CodeExplorerVM(ProjectsSource projectsCatalog, Workspace2 workspace, IDialogService dialogService, WindowService windowService, ISyncRunner syncRunner)
		{
			var list = new List<NodeVM>();
			foreach (var containerBase in projectsCatalog.Containers)
				switch (containerBase)
				{
					case ExtensionProjectsContainer extContainer:
						// Extension roots start collapsed.
						list.Add(new ExtModulesRootNode(projectsCatalog, extContainer, workspace, dialogService, windowService, syncRunner) { IsExpanded = false });
						break;
					case WorkbookProjectsContainer book:
						list.Add(new WorkbookRootNode(projectsCatalog, book, workspace, windowService, dialogService, syncRunner) { Order = 2 });
						break;
					default:
						// Any other container type stops construction with an ArgumentException,
						// so a new container kind needs its own case here.
						throw new ArgumentException();
				}
			Nodes = list;
		}
	}
}
