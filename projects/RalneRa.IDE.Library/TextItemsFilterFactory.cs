namespace RalneRa.Lang.Common.AutocompleteFileters
{
    public interface ITextItemsFilter
    {
        bool Filter(string text);
    }

    public interface ITextItemsFilterFactory
    {
        ITextItemsFilter CreateFilter(string typedText);
    }

    /// <summary>Keeps the completion items that contain the typed text, ignoring case.</summary>
    public class DefaultTextItemsFilterFactory : ITextItemsFilterFactory
    {
        public ITextItemsFilter CreateFilter(string typedText) => new ContainsFilter(typedText ?? "");

        private class ContainsFilter(string typedText) : ITextItemsFilter
        {
            public bool Filter(string text) => (text ?? "").IndexOf(typedText, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
