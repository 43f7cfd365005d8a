/*
 * Binds an AvalonEdit text editor to a TxtFileItem and copies text and selection both ways. On
 * load it takes the item's contents, and outside design mode it resolves services from the Unity
 * container, installs a fixed list of editor behaviors, adds renderers and subscribes to editor,
 * item and debugger events. Closing the item uninstalls the behaviors, disposes the analysis
 * service and removes those subscriptions. A shared syncing flag keeps a change pushed one way
 * from being echoed back, and the debugger's exception variable shows or hides an exception
 * banner.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Highlighting;
using Unity;
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using RalneRa.Licensing;
using RalneRa.Lang.Common.AutocompleteFileters;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeEditor.Behaviors;
using RalneRa.UI.Panes.CodeEditor.Services;
using RalneRa.UI.Undocked;
using RalneRa.Model;
using System.Collections.Generic;
using System.Reactive.Linq;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using RalneRa.IDE.Library.Tools;
using RalneRa.UI.Main;

namespace RalneRa.UI.Panes.CodeEditor
{
	/// <summary>
	/// Interaction logic for CodeEditor.xaml
	/// </summary>
	public partial class CodeEditor
	{
		/// <summary>
		/// Must be set before the control loads, because outside design mode the load handler
		/// resolves every service and the debugger view model from it.
		/// </summary>
		public IUnityContainer Container { get; set; }
		public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(TxtFileItem), typeof(CodeEditor));
		List<ICodeEditorBehavior> behaviors;
		AnalysisService analysisService;
		DebuggerVM debuggerVM;

		public TxtFileItem Document
		{
			get => (TxtFileItem)GetValue(DocumentProperty);
			set => SetValue(DocumentProperty, value);
		}

		public CodeEditor()
		{
			InitializeComponent();
			Loaded+= CodeEditor_Loaded;
		}

		private void CodeEditor_Loaded(object sender, RoutedEventArgs args)
		{
			// Unsubscribed so that the setup below runs only on the first load, even if the
			// control is loaded again.
			Loaded -= CodeEditor_Loaded;
			
			Document.Closed += Document_Closed;
			avalonEditor.Options.AllowScrollBelowDocument = true;
			avalonEditor.Document = new ICSharpCode.AvalonEdit.Document.TextDocument(Document?.Contents ?? "");

			if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
			{
				var settings = Container.Resolve<EditorSettings>();

				var snippets = Container.Resolve<SnippetManager>();
				var uiManager = Container.Resolve<UIManager>();
				var tracker = Container.Resolve<Jot.Tracker>();
				var filterFactory = Container.Resolve<ITextItemsFilterFactory>();
				var qslicenser = Container.Resolve<QSLicenser>();
				var dialogService = Container.Resolve<IDialogService>();
				var ea = Container.Resolve<EventAggregator>();
				var searchHistory = Container.Resolve<EditorSearchHistory>();
				var docRegistry = Container.Resolve<DocumentPositionsRegistry>();
				var workspace = Container.Resolve<Workspace2>();
				debuggerVM = Container.Resolve<DebuggerVM>();

				var highlightService = new HighlightService(avalonEditor);
				analysisService = new AnalysisService(this, qslicenser);

				// Each behavior's Install receives the editor in list order. The same list is
				// walked for Uninstall when the item closes, so a behavior added here is also
				// removed on close.
				behaviors = new List<ICodeEditorBehavior>
				{
					new GrabFocusBehavior(workspace, ea),
					new RenameSymbolBehavior(analysisService, dialogService),
					new CodeFoldingBehavior(settings, analysisService),
					new FontSettingsBehavior(settings),
					new RequestLineFocusBehavior(ea, docRegistry),
					new SyntaxHighlightingBehavior(),
					new MatchingBlockBehavior(analysisService),
					new ToolTipBehavior(analysisService, debuggerVM),
					new InputGrabBehavior(uiManager),
					new DebuggerPositionDrawBehavior(debuggerVM, highlightService, ea),
					new SearchBehavior(tracker, highlightService, searchHistory),
					new MoveLineUpDownBehavior(), 
					new DragDropBehavior(),
					new CodeNavigationBehavior(ea),
					new SemanticHighlightingBehavior(analysisService, highlightService, ea),
					new CompletionAndInsightsBehavior(settings, snippets, analysisService, filterFactory, uiManager),
					new ShortcutBehavior(analysisService, ea),
					new BreakpointMarginBehavior(ea)
				};
				behaviors.ForEach(beh => beh.Install(this));

				avalonEditor.TextChanged += AvalonEditor_TextChanged;

				avalonEditor.TextArea.SelectionCornerRadius = 0;
				avalonEditor.TextArea.TextView.LineTransformers.Add(new SelectionColorizerWithBackground(avalonEditor.TextArea));
				avalonEditor.TextArea.TextView.BackgroundRenderers.Add(new HighlightCurrentLineBackgroundRenderer(avalonEditor));
				avalonEditor.TextArea.TextView.BackgroundRenderers.Add(new HighlightErrorLineBackgroundRenderer(this));
				
				// Caret moves and selection changes share one handler, which copies the editor's
				// selection start and length to the item.
				avalonEditor.TextArea.Caret.PositionChanged += Caret_PositionChanged;
				avalonEditor.TextArea.SelectionChanged += Caret_PositionChanged;
				
				Document.PropertyChanged += Document_PropertyChanged;

				debuggerVM.PropertyChanged += DebuggerVM_PropertyChanged;
			}
		}

		private void DebuggerVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A non-null exception variable shows the banner, with its type name as the text and
			// its display value as the tooltip. A null one collapses the banner.
			if (e.PropertyName == nameof(DebuggerVM.ExceptionVar))
			{
				var visible = debuggerVM.ExceptionVar != null;
				brdException.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
				if (visible)
				{
					brdException.ToolTip = debuggerVM.ExceptionVar.DisplayValue;
					txtException.Text = debuggerVM.ExceptionVar.TypeName;
				}
			}
		}

		/// <summary>
		/// Reverses the setup done on load, so the item, the debugger view model and the editor no
		/// longer hold this editor's handlers and the behaviors are uninstalled.
		/// </summary>
		private void Document_Closed(object sender, System.EventArgs e)
		{
			Document.Closed -= Document_Closed;
			behaviors.ForEach(beh => beh.Uninstall(this));
			
			analysisService.Dispose();
			
			avalonEditor.TextChanged -= AvalonEditor_TextChanged;

			avalonEditor.TextArea.Caret.PositionChanged -= Caret_PositionChanged;
			avalonEditor.TextArea.SelectionChanged -= Caret_PositionChanged;
			
			Document.PropertyChanged -= Document_PropertyChanged;

			debuggerVM.PropertyChanged -= DebuggerVM_PropertyChanged;
		}


		/// <summary>
		/// True while a change is being copied between the editor and the item. Each sync handler
		/// checks it and skips its work, so the property and text events raised by its own writes
		/// do not bounce back.
		/// </summary>
		private bool syncing;

		private void Document_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The update is queued on the dispatcher, so the syncing check happens when it runs
			// and not when the event fired. At most one property is applied per event, and the
			// inequality tests make a queued echo of the editor's own change do nothing.
			Dispatcher.BeginInvoke(new System.Action(() =>
			{
				if (!syncing)
				{
					syncing = true;
					try
					{
						if (e.PropertyName == "Contents" && avalonEditor.Text != Document.Contents)
						{
							avalonEditor.Document.Text = Document.Contents;
							return;
						}

						if (e.PropertyName == "SelectionStart" && Document.SelectionStart != avalonEditor.SelectionStart)
						{
							avalonEditor.SelectionStart = Document.SelectionStart;
							return;
						}

						if (e.PropertyName == "SelectionLength" && Document.SelectionLength != avalonEditor.SelectionLength)
						{
							avalonEditor.SelectionLength = Document.SelectionLength;
						}
					}
					finally
					{
						syncing = false;
					}
				}
			}));
		}

		private void Caret_PositionChanged(object sender, EventArgs e)
		{
			if (!syncing)
			{
				syncing = true;
				try
				{
					if (Document.SelectionStart != avalonEditor.SelectionStart)
					{
						Document.SelectionStart = avalonEditor.SelectionStart;
					}
					if (Document.SelectionLength != avalonEditor.SelectionLength)
					{
						Document.SelectionLength = avalonEditor.SelectionLength;
					}
				}
				finally
				{
					syncing = false;
				}
			}	
		}

		public bool HasFocus()
		{
			var focusedElement = Keyboard.FocusedElement as System.Windows.Controls.Control;
			// True when the keyboard-focused control's DataContext is any TxtFileItem, not only
			// this editor's Document. A focused element that is not a Control gives false.
			return focusedElement?.DataContext is TxtFileItem;
		}

		private void AvalonEditor_TextChanged(object sender, EventArgs e)
		{
			if (!syncing)
			{
				syncing = true;
				try
				{
					if (Document.Contents != avalonEditor.Document.Text)
					{
						// Closes the tooltip first. The selection is written before Contents, so
						// it is already current when the item reports the new text.
						toolTip.IsOpen = false;
						Document.SelectionStart = avalonEditor.SelectionStart;
						Document.SelectionLength = avalonEditor.SelectionLength;
						Document.Contents = avalonEditor.Document.Text;
					}
				}
				finally
				{
					syncing = false;
				}
			}
		}

		private void Cut_Click(object sender, RoutedEventArgs e)
		{
			avalonEditor.Cut();
		}

		private void Copy_Click(object sender, RoutedEventArgs e)
		{
			avalonEditor.Copy();
		}

		private void Paste_Click(object sender, RoutedEventArgs e)
		{
			avalonEditor.Paste();
		}
	}
}
