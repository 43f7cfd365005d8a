/*
 * Hosts the main AvalonDock area holding script, results, log, object explorer and debugger panes,
 * and keeps its layout in a per-user file. On the first Loaded event it takes the Workspace2 from
 * DataContext, subscribes to document, result and debugger changes, and then loads the saved
 * layout or falls back to the embedded default. Pane visibility follows the current document's
 * type and the debugger state. A new result briefly brings the results or log pane forward.
 * Double-clicking a warning or error log entry navigates to the code location it refers to.
 */
using RalneRa;
using RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Tools;
using RalneRa.Model;
using RalneRa.Tools;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Xml.Linq;
using AvalonDock.Layout;
using AvalonDock.Layout.Serialization;
using NLog;
using RalneRa.Common.UI;
using RalneRa.Logging;
using System.Text.RegularExpressions;
using RalneRa.Services;

namespace RalneRa.UI.Main
{
	public partial class QueryPaneUC : UserControlBase
	{
		Workspace2 workspace;
		private XmlLayoutSerializer layoutSerializer;

		/// <summary>
		/// Overrides tooltip timing for FrameworkElement and every derived type: a 250 ms initial
		/// delay and a 60,000 ms (60 s) show duration, inherited down the tree. As a static
		/// constructor it runs once, before the first QueryPaneUC is created.
		/// </summary>
		static QueryPaneUC()
		{
			ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(FrameworkElement),
			  new FrameworkPropertyMetadata(250, FrameworkPropertyMetadataOptions.Inherits));

			ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(FrameworkElement),
			  new FrameworkPropertyMetadata(60000, FrameworkPropertyMetadataOptions.Inherits));
		}

		/// <summary>
		/// Embedded layout used by ResetLayout. It also names the per-user file, since
		/// GetLayoutFile reuses only its file name.
		/// </summary>
		public Uri DefaultLayout { get; set; } = new Uri("pack://application:,,,/UI/Undocked/layout.xml");

		public QueryPaneUC()
		{
			InitializeComponent();
			// The serializer is bound to dockManager, so it must be created after
			// InitializeComponent has built that control.
			layoutSerializer = new XmlLayoutSerializer(dockManager);
			Loaded += QueryPaneUC_Loaded;
		}

		/// <summary>
		/// Called when QueryPaneUC has been loaded for the first time
		/// </summary>
		private void QueryPaneUC_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire more than once. Detaching here makes the subscriptions below happen
			// only a single time.
			Loaded -= QueryPaneUC_Loaded;
			// DataContext must already be a Workspace2 at load time; the cast throws if it is not.
			workspace = (Workspace2)DataContext;
			workspace.CurrentDocumentChanged += Workspace_CurrentDocumentChanged;
			workspace.CurrentDocumentPropertyChanged += _model_ResultsChanged;
			workspace.DebuggerVM.PropertyChanged += DebuggerVM_PropertyChanged;
			dockManager.ShowCenteredAction = w => workspace.DialogService.ShowWindowDialog(w);
			// LoadLayout returns early unless IsLoaded is true, so it is called here rather than
			// from the constructor.
			LoadLayout();
		}

		private void DebuggerVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "State")
			{
				UpdateDebugPanesVisibility();
			}
		}

		private void Workspace_CurrentDocumentChanged(object sender, EventArgs e)
		{
			// Deferred through the dispatcher, so visibility is updated on the UI thread after the
			// current change has been handled.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				UpdateScriptPanesVisibility();
			}));
		}

		private LayoutAnchorable FindAnchorable(string name)
		{
			// Single throws if no pane, or more than one, has this ContentId. Every name used
			// below must therefore occur exactly once in whichever layout is loaded.
			return dockManager.Layout.Descendents().OfType<LayoutAnchorable>().Single(d => d.ContentId == name);
		}

		private void UpdateScriptPanesVisibility()
		{
			var objectExplorer = FindAnchorable("objectExplorer");
			// Results and object explorer share one flag: they are visible only when the current
			// document is an InteractiveScript that is not a DcxFileItem.
			FindAnchorable("results").IsVisible =
			objectExplorer.IsVisible = workspace.CurrentDocument is InteractiveScript && !(workspace.CurrentDocument is DcxFileItem);
		}

		private void UpdateDebugPanesVisibility()
		{
			var autos = FindAnchorable("autos");
			var watch = FindAnchorable("watch");
			var threads = FindAnchorable("threads");
			var callStack = FindAnchorable("callStack");
			// All four debug panes are shown while the debugger is in any state other than
			// Disconnected.
			callStack.IsVisible = threads.IsVisible =
			watch.IsVisible =
			autos.IsVisible = workspace.DebuggerVM.State != DebuggerState.Disconnected;
		}

		private string GetLayoutFile()
		{
			var layoutFileName = Path.GetFileName(this.DefaultLayout.AbsolutePath);
			var layoutFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2", layoutFileName);
			return layoutFile;
		}

		/// <summary>
		/// Load layout from disk, or default if not written
		/// </summary>
		public void LoadLayout()
		{
			if (!IsLoaded) return;

			var loadedSuccessfully = false;

			try
			{
				var layoutFile = GetLayoutFile();
				// Loading into an XDocument first makes a missing file or malformed XML throw
				// before Deserialize is called. The parsed document is not otherwise used.
				XDocument d = XDocument.Load(layoutFile);

				layoutSerializer.Deserialize(layoutFile);
				loadedSuccessfully = true;
			}
			catch
			{
			}

			// Any failure during loading falls back to the embedded default layout.
			if (!loadedSuccessfully)
			{
				ResetLayout();
			}

			// Visibility is recomputed after either path, so the panes match the current document
			// and debugger state rather than the stored layout.
			UpdateScriptPanesVisibility();
			UpdateDebugPanesVisibility();
		}

		/// <summary>
		/// Save layout to default layout file
		/// </summary>
		public void SaveLayout()
		{
			// Writes to the per-user path from GetLayoutFile. IO errors are not caught here.
			layoutSerializer.Serialize(GetLayoutFile());
		}

		public void ResetLayout()
		{
			// Loads only the embedded default. The user's layout file stays as it is until
			// SaveLayout writes it again.
			StreamResourceInfo resourceInfo = Application.GetResourceStream(DefaultLayout);
			layoutSerializer.Deserialize(resourceInfo.Stream);
		}

		/// <summary>
		/// Occurs when results are changed. We use that to briefly activate the results
		/// or the log pane.
		/// </summary>
		void _model_ResultsChanged(object sender, PropertyChangedEventArgs e)
		{
			// sender is the document whose property changed, but the pane is chosen from the
			// current document's result.
			var doc = sender as InteractiveScript;
			if (doc != null && e.PropertyName == nameof(InteractiveScript.Result))
			{
				var script = workspace.CurrentDocument as InteractiveScript;
				if (script?.Result == null)
				{
					return;
				}
				Action a;
				// A result with at least one column brings the results pane forward. Null Data,
				// null Columns or zero columns bring the log viewer forward instead.
				if (script.Result.Data?.Columns?.Count > 0)
				{
					a = () =>
					{
						// Switches to the target pane and then straight back to the content that
						// was active before.
						var p = dockManager.ActiveContent;
						dockManager.ActiveContent = results;
						dockManager.ActiveContent = p;
					};
				}
				else
				{
					a = () =>
					{
						var p = dockManager.ActiveContent;
						dockManager.ActiveContent = logViewer;
						dockManager.ActiveContent = p;
					};
				}
				// Queued on the dispatcher so the pane switch runs on the UI thread after the
				// property change completes.
				Dispatcher.BeginInvoke(a);
			}
		}

		private void LogViewer_ItemDoubleClick(object sender, LogEventEventArgs e)
		{
			// Only entries at NLog's Warn level or above navigate anywhere; lower levels are
			// ignored.
			if(e.Entry.Level >= LogLevel.Warn.Ordinal)
			{
				// A CodeFileErrorInfo attached to the entry takes priority over parsing the
				// message text.
				var code = e.Entry.Parameters?.OfType<CodeFileErrorInfo>().FirstOrDefault();
				if(code!=null)
				{
					FocusError(code);
					return;
				}

				// Without one, the message must contain a marker made of "#", some text and "]".
				// For example, "#Module1]" yields the project name Module1.
				var match = Regex.Match(e.Entry.Message, @"#(?'moduleName'[^\]]+)\]");
				if (match.Success)
				{
					var projectName = match.Groups["moduleName"].Value;
					// Parses stack-trace locations from the message and keeps the first whose path
					// resolves to a CodeFile in that project. It then goes to that location's line
					// at character 0; if no location resolves, nothing happens.
					ExceptionLocation.ParseFromStackTrace(e.Entry.Message)
						.Select(l => new {line = l.Line,item=workspace.TryFindDocument<CodeFile>(projectName, l.Path)})
						.Where(x=>x.item.HasValue)
						.Select(x=> new CodeFileErrorInfo(x.line, 0, false, e.Entry.Message, x.item.Reduce()))
						.FirstOptional()
						.Do(FocusError);
				}
			}
		}

		/// <summary>
		/// Gives each code editor the workspace's Container. It reads DataContext directly because
		/// Initialized can fire before the Loaded handler sets the workspace field.
		/// </summary>
		private void CodeEditor_Initialized(object sender, EventArgs e)
		{
			((Panes.CodeEditor.CodeEditor)sender).Container = ((Workspace2)DataContext).Container;
		}

		private void FocusError(CodeFileErrorInfo cfei)
		{
			workspace.GoTo(new ItemLineData(cfei.CodeFile, cfei.Line, cfei.CharIndex, true));
		}
	}
}
