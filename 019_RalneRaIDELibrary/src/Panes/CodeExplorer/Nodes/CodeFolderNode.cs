/*
 * Tree node for one project folder in the code explorer. It mirrors the project's folders and
 * items under its Path as child nodes, and it picks the node type for each item by the item's
 * type. Project events push signals into a throttled subject, so a burst of changes leads to one
 * Update queued on the sync runner, which refreshes the whole subtree. The node also holds the Add
 * submenu tree, and it carries out confirmed delete, rename and drag moves through the project.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Windows;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.Services;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeExplorer.Commands;
using RalneRa.Model;
using System.Reactive.Subjects;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.Tools.NodeCommands;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
	[SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "<Pending>")]
	public class CodeFolderNode : NodeVM
	{
		private readonly Workspace2 workspace;
		private readonly IDialogService dialogService;
		private readonly WindowService windowService;
		private readonly ISyncRunner syncRunner;
		public ProjectWithScripting Project { get; }

		protected AddCommand AddCommand { get; private set; }

		public string Path { get; private set; }

		/// <summary>
		/// The IsExpanded setter raises PropertyChanged for Image, so the open or closed folder
		/// icon follows the expansion state.
		/// </summary>
		public override object Image => IsExpanded ? ResourcesHelperIDE.OpenFolderIconUri : ResourcesHelperIDE.ClosedFolderIconUri;

		/// <summary>
		/// Only another folder node can be a drop target. Move relies on this when it casts
		/// newParent.
		/// </summary>
		public override bool CanMove(NodeVM proposedParent)
		{
			return proposedParent is CodeFolderNode;
		}

		public override bool IsExpanded
		{
			get { return base.IsExpanded; }
			set
			{
				base.IsExpanded = value;
				OnPropertyChanged(nameof(Image));
			}
		}

		/// <summary>
		/// Path is set to the renamed path before MoveFolder runs. If MoveFolder throws, Path is
		/// restored and the exception is swallowed, so a failed rename leaves Path as it was.
		/// </summary>
		protected override void DoRename(string oldName, string newName)
		{
			var oldFolderPath = Path;
			Path = Project.PathResolver.ChangeFolderName(Path, newName);
			try { Project.MoveFolder(oldFolderPath, Path); }
			catch { Path = oldFolderPath; }
		}

		public override void Activate()
		{
			IsExpanded = !IsExpanded;
		}

		private Subject<object> updateSubject = new Subject<object>();

		public CodeFolderNode(ProjectWithScripting project, string name, string path, 
			Workspace2 workspace, IDialogService dialogService, WindowService windowService, ISyncRunner syncRunner) : base(name)
		{
			Project = project;
			Path = path;
			Order = 0;
			this.workspace = workspace;
			this.dialogService = dialogService;
			this.windowService = windowService;
			this.syncRunner = syncRunner;

			project.FolderStructureChanged += Project_FolderStructureChanged;
			project.ItemAdded += Module_DocumentsUpdated;
			project.ItemDeleted += Module_DocumentsUpdated;
			project.ItemMoved += Project_ItemMoved;

			// Throttle emits only after 100 ms with no new signal. For example, five events 20 ms
			// apart produce one Update, queued about 100 ms after the last event.
			updateSubject
				.Throttle(TimeSpan.FromMilliseconds(100))
				.Subscribe(_ => syncRunner.Enqueue(Update, true));

			AddCommands();
		}

		private void AddCommands()
		{
			// The Add entry is kept in AddCommand so the submenu commands below can attach to it.
			// The Delete and Rename entries depend on AllowsDelete and CanRename.
			ContextCommands.Add(AddCommand = new AddCommand());
			if (AllowsDelete)
				ContextCommands.Add(new DeleteCommand(this));
			if (CanRename())
				ContextCommands.Add(new RenameCommand(this));
			AddCommand.SubmenuCommands.Add(new AddNewFolderCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new AddClassFileCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new AddComponentFileCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new AddFunctionFileCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new AddSettingsFileCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new AddRibbonClassFileCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new AddContextCommandFileCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new AddShortcutFileCommand(this, dialogService));
			AddCommand.SubmenuCommands.Add(new SeparatorMenuItem());
			AddCommand.SubmenuCommands.Add(new AddDataContextCommand(this, Project, dialogService));			
			AddCommand.SubmenuCommands.Add(new SeparatorMenuItem());
			AddCommand.SubmenuCommands.Add(new AddScriptsParentCommand(this, windowService, dialogService));
		}

		protected virtual bool AllowsDelete => true;

		private void Project_FolderStructureChanged(object sender, EventArgs e)
		{
			updateSubject.OnNext(null);
		}

		/// <summary>
		/// Refreshes when either the new path or the original path lies under this folder by
		/// IsChildOf, so both the source and the destination folder nodes update.
		/// </summary>
		private void Project_ItemMoved(object sender, ItemMovedEventArgs e)
		{
			if (Project.PathResolver.IsChildOf(e.Item.Path, Path) || Project.PathResolver.IsChildOf(e.OriginalPath, Path))
				updateSubject.OnNext(null);
		}

		/// <summary>
		/// A refresh happens only when IsChildOf places the added or deleted item under this
		/// folder's Path.
		/// </summary>
		private void Module_DocumentsUpdated(object sender, ItemEventArgs e)
		{
			if (Project.PathResolver.IsChildOf(e.Item.Path, Path))
				updateSubject.OnNext(null);
		}


		/// <summary>
		/// Rebuilds this node's children, then calls itself on each child folder node, so one call
		/// refreshes the whole subtree.
		/// </summary>
		public void Update()
		{
			PopulateNodes(Nodes);
			Nodes.OfType<CodeFolderNode>().ToList().ForEach(c => c.Update());
		}

		protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
		{
			var files = Project.GetItems(Path, false);

			// Subfolders are matched to nodes by path string. A folder equal to some text file's
			// NestingPath gets no folder node.
			Helpers.SyncList(
				Project.GetFolders(Path).Where(fld =>
					files.OfType<TxtFileItem>().All(f => f.NestingPath != fld)),
				Nodes.OfType<CodeFolderNode>(),
				(f, n) => string.Equals(f, n.Path),
				(f, i) => Nodes.Add(new CodeFolderNode(Project, Project.PathResolver.GetName(f), f, workspace, dialogService, windowService, syncRunner)),
				n => Nodes.Remove(n)
			);

			// Items are matched to nodes by reference, so a new item object for the same file
			// replaces its node.
			Helpers.SyncList(files,
				Nodes.OfType<ProjectItemNode>(),
				(d, n) => ReferenceEquals(d, n.Item),
				(d, i) =>
				{
					// The first matching case wins, so an item type that fits several patterns
					// gets the node of the earliest one.
					switch (d)
					{
						case DcxFileItem item:
							Nodes.Add(new DcxFileNode(workspace, item, dialogService));
							break;
						case InteractiveScript script:
							Nodes.Add(new ScriptFileNode(workspace, script, dialogService, windowService));
							break;
						case ProjectConfigFile config:
							Nodes.Add(new ConfigFileNode(workspace, config, dialogService));
							break;
						case CodeFile file:
							Nodes.Add(new CodeFileNode(workspace, file, dialogService));
							break;
						case TxtFileItem file:
							Nodes.Add(new TxtFileNode(workspace, file, dialogService));
							break;
						default:
							// Items that are null or internal get no node.
							if (d != null && d.IsInternal is false)
								Nodes.Add(new NonCodeFileNode(d, dialogService));
							break;
					}
				},
				n => Nodes.Remove(n)
			);

		}

		public override bool CanRename() => true;
		public override bool CanDelete() => AllowsDelete;

		public override void Delete()
		{
			// The folder is deleted only after the user answers yes.
			if (dialogService.ShowDialogYN("Are you sure?", "Confirm delete"))
				Project.DeleteFolder(Path);
		}

		public override void Move(NodeVM newParent)
		{
			// The target path is the new parent's Path combined with this node's Name. A null from
			// the as cast would throw here, which CanMove rules out.
			var newFolderPath = Project.PathResolver.CombinePath((newParent as CodeFolderNode).Path, Name);
			Project.MoveFolder(Path, newFolderPath);
		}
	}
}
