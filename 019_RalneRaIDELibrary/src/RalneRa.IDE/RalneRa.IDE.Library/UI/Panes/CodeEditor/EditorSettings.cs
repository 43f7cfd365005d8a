/*
 * Holds code editor preferences: folding, autocomplete mode, font, and the SQL formatting options
 * of ISQLCodeSettings. Every setter raises a property change that bindings and other listeners can
 * observe. The attributes mark which properties a settings editor shows, along with their
 * descriptions, categories, a font choice list and a size range.
 */
using Thingie.WPF;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using JetBrains.Annotations;
using RalneRa.ProjectSystem;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;

namespace RalneRa.UI.Panes.CodeEditor
{
	public sealed class EditorSettings : ChangeNotifierBase, ISQLCodeSettings
	{
		private bool _CodeFolding = true;
		
		[Editable]
		[System.ComponentModel.Description("If enabled, regions of code will be collapsable (for readability).")]
		public bool CodeFolding
		{
			get => _CodeFolding;
			set 
			{
				_CodeFolding = value;
				OnPropertyChanged(() => CodeFolding);
			}
		}

		private AutoCompleteBehavior _autocompleteBehavior = AutoCompleteBehavior.Automatic;

		[Editable]
		[System.ComponentModel.Description("Specifies if autocomplete should appear only when explicitly requested or automatically.")]
		public AutoCompleteBehavior AutocompleteBehavior
		{
			get => _autocompleteBehavior;
			set
			{ 
				_autocompleteBehavior = value;
				OnPropertyChanged(() => AutocompleteBehavior);
			}
		}

		private string _fontFamily = "Consolas";
		[UsedImplicitly]
		public IEnumerable<string> AvailableFontFamilies => Fonts.SystemFontFamilies.Select(f => f.Source);

		[EditableChoice(nameof(AvailableFontFamilies))]
		public string FontFamily
		{
			get => _fontFamily;
			set
			{
				_fontFamily = value;
				OnPropertyChanged("FontFamily");
			}
		}

		private double _FontSize = 14;

		[Editable]
		[Range(5, 80, true, true)]
		public double FontSize
		{
			get => _FontSize;
			set
			{
				// Only the lower bound is enforced here: 3 becomes 5, while values above 80 are
				// kept as given, since the upper bound comes only from the Range attribute.
				_FontSize = System.Math.Max(5, value);
				OnPropertyChanged("FontSize");
			}
		}

		#region ISQLCodeSettings Members

		private FormatterKeywordCase formatterKeywordCase;

		[Category("SQL")]
		[Editable]
		[System.ComponentModel.Description("Specifies the character casing that will be applied to keywords when auto-formatting queries.")]
		public FormatterKeywordCase FormatterKeywordCase
		{
			get => formatterKeywordCase;
			set
			{
				formatterKeywordCase = value;
				OnPropertyChanged("FormatterKeywordCase");
			}
		}

		private bool _AutoAliasTables = true;

		[Category("SQL")]
		[Editable]
		[System.ComponentModel.Description("If true, aliases will be generated automatically when auto-completing tables in the SQL 'FROM' clause.")]
		public bool AutoAliasTables
		{
			get => _AutoAliasTables;
			set
			{
				_AutoAliasTables = value;
				OnPropertyChanged("AutoAliasTables");
			}
		}
		#endregion ISQLCodeSettings Members

		public string Name => "Code editor";
	}
}
