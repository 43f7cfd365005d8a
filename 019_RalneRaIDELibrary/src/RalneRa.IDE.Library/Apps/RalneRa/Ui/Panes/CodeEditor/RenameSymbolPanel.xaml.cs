/*
 * Shows an inline rename box over the code editor. F2 asks the view model for the symbol under the
 * caret and, if one is found, reveals the adorner, hides the editor's other adorners and focuses
 * the name box. Return runs the rename. Escape, the close button or a successful rename hide the
 * box again and return focus to the editor. Nothing is wired up unless the editor's document is a
 * CodeFile.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.Tools;

namespace RalneRa.UI.Panes.CodeEditor
{
	/// <summary>
	/// Interaction logic for RenameSymbolPanel.xaml
	/// </summary>
	public partial class RenameSymbolPanel : UserControl
	{
		private TextEditor textEditor;
		private RenameSymbolAdorner adorner;
		private AdornerLayer adornerLayer;
		RenameSymbolVM vm;
		private bool isLoaded;

		public RenameSymbolPanel()
		{
			InitializeComponent();
		}

		internal void Attach(CodeEditor codeEditor, RalneRa.UI.Panes.CodeEditor.Services.AnalysisService analysisService, IDialogService dialogService)
		{
			CodeFile file = codeEditor.Document as CodeFile;
			if (file != null)
			{
				textEditor = codeEditor.avalonEditor;
				textEditor.KeyDown += textEditor_KeyDown;

				adorner = new RenameSymbolAdorner(textEditor, this);
				// Keys typed in the panel's name box bubble up to the adorner, so the same
				// shortcuts work while focus is inside the panel.
				adorner.KeyDown += textEditor_KeyDown;

				adornerLayer = AdornerLayer.GetAdornerLayer(textEditor);

				AddAdorner();

				vm = new RenameSymbolVM(file, analysisService, dialogService);
				vm.SymbolRenamed += Vm_SymbolRenamed;
				DataContext = vm;
			}
		}

		void Vm_SymbolRenamed(object sender, System.EventArgs e)
		{
			Hide();
		}

		void AddAdorner()
		{
			// Add the adorner only when the it's loaded to avoid race conditions with other adorners
			// This relies on the fact that a CodeEditor is loaded always before its RenameSymbolPanel
			if (!isLoaded)
			{
				// The adorner is added once and starts hidden until Display shows it. If the
				// editor has no adorner layer, nothing is added, but the flag is still set.
				adorner.Visibility = Visibility.Hidden;
				if (adornerLayer != null)
					adornerLayer.Add(adorner);
				isLoaded = true;
			}
		}

		void Display()
		{
			if (vm.DetectSymbolUnderCaret())
			{
				vm.IsOpen = true;
				adorner.Visibility = Visibility.Visible;
				HideOtherPanels();
				this.symbolName.Focus();
			}
		}

		void textEditor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
			{
				Display();
			}
			else if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None && vm.IsOpen)
			{
				Hide();
			}
			else if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None && vm.IsOpen)
			{
				// Stops further routing of Return so only the rename acts on it.
				e.Handled = true;
				vm.RenameSymbol();
			}
		}

		void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Hide();
		}
		void Hide()
		{
			vm.IsOpen = false;
			textEditor.Focus();
			adorner.Visibility = Visibility.Hidden;
		}

		void HideOtherPanels()
		{
			foreach (var a in adornerLayer.GetAdorners(textEditor))
			{
				if (a != adorner)
					a.Visibility = Visibility.Hidden;
			}
		}
	}
}
