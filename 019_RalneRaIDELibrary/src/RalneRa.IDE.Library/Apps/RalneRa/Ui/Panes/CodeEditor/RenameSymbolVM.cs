/*
 * View model behind the rename box: it finds the symbol at the file's selection start, exposes its
 * name for editing and asks the CodeFile to rename it, raising SymbolRenamed only when that
 * succeeds.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Symbols.Base;
using RalneRa.Tools;
using System;
using System.Linq;
using Thingie.WPF;

namespace RalneRa.UI.Panes.CodeEditor
{
	class RenameSymbolVM : ChangeNotifierBase
	{
		private SymbolBase symbolToRename;
		private string symbolName;

		private readonly CodeFile file;
		private readonly RalneRa.UI.Panes.CodeEditor.Services.AnalysisService analysisService;
		private readonly IDialogService dialogService;
		public event EventHandler SymbolRenamed;

		public bool IsOpen { get; set; }
		public string SymbolName
		{
			get
			{
				return symbolName;
			}
			set
			{
				symbolName = value;
				OnPropertyChanged("SymbolName");
			}
		}

		public RenameSymbolVM(CodeFile file, RalneRa.UI.Panes.CodeEditor.Services.AnalysisService analysisService, IDialogService dialogService)
		{
			this.file = file;
			this.analysisService = analysisService;
			this.dialogService = dialogService;
		}

		public bool DetectSymbolUnderCaret()
		{
			// Without an analysis the result is null and the box stays closed; more than one
			// symbol selected at the caret makes SingleOrDefault throw.
			symbolToRename = analysisService.Analysis?.GetSymbolsAsync().Result.SingleOrDefault(s => s.IsSelected(file.SelectionStart));
			SymbolName = symbolToRename?.Name;
			return symbolName != null;
		}

		public async void RenameSymbol()
		{
			AsyncHelper.CaptureContext();
			try
			{
				await file.RenameSymbolAsync(SymbolName);
				SymbolRenamed?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception exception)
			{
				// Any failure is shown as an error dialog instead of escaping this async void
				// method.
				dialogService.ShowError(exception.Message, "Failed to rename symbol");
			}
		}
	}
}
