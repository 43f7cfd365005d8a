/*
 * Provides the base for symbols that bring a tabular into a name scope, exposing that tabular as
 * the referenced item along with its full name and description. TabularRefSymbol and
 * ColumnRefQualifiableSymbol match against these referenced items. TabularInlineSymbol wraps a
 * tabular defined inline, with a symbol type chosen by the caller and a flag that turns the symbol
 * into a redefinition error.
 */
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.Scopes;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem.Symbols
{
    public abstract class TabularSourceBaseSymbol : SymbolBase
    {
        public override string DisplayName => (ReferencedItem as CatalogItemBase)?.FullName;
        public override string Description => (ReferencedItem as CatalogItemBase)?.Description;

        /// <summary>
        /// Name Scope to which this source symbol belongs
        /// </summary>
        public NameScope Scope { get; private set; }

        /// <summary>
        /// Tabular to use for this source
        /// </summary>
        public ITabularInfo Tabular { get; protected set; }

        /// <summary>
        /// Other symbols compare this value by reference, so replacing Tabular changes which
        /// references resolve here.
        /// </summary>
        public override object ReferencedItem => Tabular;

        public TabularSourceBaseSymbol(NameScope scope, int position, string name, string text) : base(position, name, text)
        {
            this.Scope = scope;
        }
    }

    public class TabularInlineSymbol : TabularSourceBaseSymbol
    {
        private readonly SymbolType _itemType;
        /// <summary>
        /// Set by the caller; it is only read by GetError.
        /// </summary>
        public bool IsRedefinitionError { get; set; }
        /// <summary>
        /// The symbol's name is read from inlineTabular.Name while the base constructor is called,
        /// so a null tabular throws NullReferenceException there.
        /// </summary>
        public TabularInlineSymbol(NameScope scope, int position, string text, ITabularInfo inlineTabular, SymbolType itemType) : base(scope, position, inlineTabular.Name, text)
        {
            Tabular = inlineTabular;
            _itemType = itemType;
        }

        public override SymbolType Type => _itemType;

        public override ErrorInfo GetError()
        {
            if (IsRedefinitionError)
            {
                // The error span starts at StartIndex and covers Text.Length characters, marking
                // the whole definition; otherwise the base result is returned.
                return new ErrorInfo(StartIndex, Text.Length, "Symbol already defined");
            }
            return base.GetError();
        }
    }
}
