/*
 * Maps symbol kinds to icons for the code editor, and holds the data that a tooltip shows. The
 * static constructor builds bitmap icons for a fixed set of symbol types once per process.
 * GetImageSource looks in that map first and otherwise falls back to a glyph from
 * GlyphsDictionary. TooltipVM carries a symbol, its errors and a debug string for binding.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Symbols.Base;
using ResourcesHelperIDE = RalneRa.IDE.Library.Resources.ResourcesHelperIDE;

namespace RalneRa.UI.Panes.CodeEditor
{
	public class SymbolTypeToIconMapper
	{
		static readonly GlyphsDictionary glyphs=new GlyphsDictionary();
		/// <summary>
		/// Some types share one image URI: the three CTE kinds, table and table type, and reference
		/// and scalar variables. Each type still gets its own BitmapImage instance.
		/// </summary>
		static Dictionary<SymbolType, BitmapImage> imagesMap = new Dictionary<SymbolType, BitmapImage>();
		static SymbolTypeToIconMapper()
		{
			imagesMap.Add(SymbolType.SqlView, new BitmapImage(ResourcesHelperIDE.ViewUri));
			imagesMap.Add(SymbolType.SqlFunction, new BitmapImage(ResourcesHelperIDE.FunctionUri));
			imagesMap.Add(SymbolType.SqlViewColumn, new BitmapImage(ResourcesHelperIDE.DisplayedColumnsUri));
			imagesMap.Add(SymbolType.Lambda, new BitmapImage(ResourcesHelperIDE.LightningUri));
			imagesMap.Add(SymbolType.SqlTableColumn, new BitmapImage(ResourcesHelperIDE.HiddenColumnsUri));
			imagesMap.Add(SymbolType.Asterisk, new BitmapImage(ResourcesHelperIDE.AsteriskUri));
			imagesMap.Add(SymbolType.SqlTable, new BitmapImage(ResourcesHelperIDE.TableIconUri));
			imagesMap.Add(SymbolType.SqlTableType, new BitmapImage(ResourcesHelperIDE.TableIconUri));
			imagesMap.Add(SymbolType.SqlDataSource, new BitmapImage(ResourcesHelperIDE.PencilUri));
			imagesMap.Add(SymbolType.SqlDataSourceParameter, new BitmapImage(ResourcesHelperIDE.ParameterUri));
			imagesMap.Add(SymbolType.SqlVariableValue, new BitmapImage(ResourcesHelperIDE.ValueUri));
			imagesMap.Add(SymbolType.SqlVariableCte, new BitmapImage(ResourcesHelperIDE.CteUri));
			imagesMap.Add(SymbolType.ExceptCte, new BitmapImage(ResourcesHelperIDE.CteUri));
			imagesMap.Add(SymbolType.SqlTableHintedCte, new BitmapImage(ResourcesHelperIDE.CteUri));
			imagesMap.Add(SymbolType.SqlKeyword, new BitmapImage(ResourcesHelperIDE.SqlKeywordUri));
			imagesMap.Add(SymbolType.SqlSchema, new BitmapImage(ResourcesHelperIDE.SchemaUri));
			imagesMap.Add(SymbolType.SqlProcedure, new BitmapImage(ResourcesHelperIDE.StoredProcedureUri));
			imagesMap.Add(SymbolType.Commands, new BitmapImage(ResourcesHelperIDE.CommandUri));
			imagesMap.Add(SymbolType.SqlPreprocessorVariable, new BitmapImage(ResourcesHelperIDE.PreprocessorVariableUri));
			imagesMap.Add(SymbolType.SqlVariableRef, new BitmapImage(ResourcesHelperIDE.VariableUri));
			imagesMap.Add(SymbolType.SqlVariableScalar, new BitmapImage(ResourcesHelperIDE.VariableUri));
		}

		/// <summary>
		/// A type with a bitmap in imagesMap gets that bitmap; every other type is looked up in
		/// glyphs.
		/// </summary>
		public static System.Windows.Media.ImageSource GetImageSource(RalneRa.ProjectSystem.SymbolType type)
		{
			if (imagesMap.TryGetValue(type, out var v))
				return v;
			// The cast needs the glyphs entry for this type to be a DrawingImage.
			return (System.Windows.Media.DrawingImage)glyphs[type];
		}
	}

	/// <summary>
	/// Plain bindable data for one tooltip: the symbol under the pointer, the errors to list and an
	/// optional debug value.
	/// </summary>
	public class TooltipVM
	{
		public string DebugValue { get; set; }
		public SymbolBase Symbol {get;set;}
		public IEnumerable<ErrorInfo> Errors {get;set;}
	}
}
