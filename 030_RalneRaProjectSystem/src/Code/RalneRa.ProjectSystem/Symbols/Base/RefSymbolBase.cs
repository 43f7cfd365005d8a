/*
 * Resolves a reference against catalog items. Subclasses feed candidates through AddAlternative
 * while ProcessSourceSymbol inspects each visible tabular source. The symbol counts as resolved
 * only when exactly one distinct candidate exists. With more than one, Type becomes Unknown,
 * ReferencedItem is null and GetError lists every candidate as ambiguous.
 */
using RalneRa.Engines;
using RalneRa.ProjectSystem.Scopes;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalneRa.ProjectSystem.Symbols.Base
{
	public abstract class RefSymbolBase : SymbolBase
	{
		private readonly HashSet<CatalogItemBase> _referencePossibilities = new HashSet<CatalogItemBase>();
		private readonly List<TabularSourceBaseSymbol> _visibleSources = new List<TabularSourceBaseSymbol>();
		private readonly List<TabularSourceBaseSymbol> _relatedSources = new List<TabularSourceBaseSymbol>();
		private SymbolType _type;

		public IEnumerable<CatalogItemBase> ReferencePossibilities => _referencePossibilities.AsEnumerable();
		public override SymbolType Type => _type;
		public NameScope Scope { get; }

		protected abstract bool ProcessSourceSymbol(TabularSourceBaseSymbol sourceSymbol);

		protected void AddAlternative(CatalogItemBase item, SymbolType type)
		{
			if (item == null) return;

			_referencePossibilities.Add(item);
			// The HashSet drops duplicates, but the type from the latest call still wins while the
			// count is one. For example, adding A as one type sets that type; adding B makes it
			// Unknown; adding A again keeps the count at 2, so it stays Unknown.
			_type = _referencePossibilities.Count() == 1 ? type : SymbolType.Unknown;
		}

		public override string DisplayName => (ReferencedItem as CatalogItemBase)?.FullName;

		public override string Description => (ReferencedItem as CatalogItemBase)?.Description;

		public IEnumerable<TabularSourceBaseSymbol> VisibleSources => _visibleSources.AsEnumerable();

		public IEnumerable<TabularSourceBaseSymbol> RelatedSources => _relatedSources.AsEnumerable();

		public override object ReferencedItem => _referencePossibilities.Count == 1 ? _referencePossibilities.Single() : null;

		public RefSymbolBase(NameScope scope, int startIndex, string name, string text)
			: base(startIndex, name, text)
		{
			Scope = scope;
		}

		public void AddVisibleSourceSymbol(TabularSourceBaseSymbol sourceSymbol)
		{
			if (sourceSymbol == null || _visibleSources.Contains(sourceSymbol)) return;

			// With no related sources yet the threshold is 0, so any source at level 0 or above
			// passes.
			var relatedScopeLevel = _relatedSources.Count() == 0
				? 0
				: _relatedSources.Max(s => s.Scope.Level);

			// A source is skipped when its level is below the highest related level. For example,
			// with a related maximum of 2, a source at level 1 is ignored, while one at level 2 or
			// 3 is kept.
			if (relatedScopeLevel != sourceSymbol.Scope.Level && relatedScopeLevel >= sourceSymbol.Scope.Level) return;

			_visibleSources.Add(sourceSymbol);

			// Each source that passes becomes visible first. Only the sources the subclass accepts
			// become related, and those raise the threshold used for later calls.
			if (ProcessSourceSymbol(sourceSymbol))
			{
				_relatedSources.Add(sourceSymbol);
			}
		}

		public override ErrorInfo GetError()
		{
			if (_referencePossibilities.Count() > 1)
			{
				var sb = new StringBuilder("Ambiguous: ");
				foreach (var item in _referencePossibilities)
				{
					sb.AppendFormat("{0}, ", item.FullName);
				}

				// This removes the trailing ", " left after the last candidate name.
				var errorMsg = sb.ToString().TrimEnd(',', ' ');
				return new ErrorInfo(StartIndex, Text.Length, errorMsg);
			}

			return base.GetError();
		}
	}
}
