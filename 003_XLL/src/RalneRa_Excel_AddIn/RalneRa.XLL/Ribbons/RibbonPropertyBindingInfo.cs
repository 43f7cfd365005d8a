/*
 * Holds one rewritten ribbon attribute: the attribute's local name, the handler name first written
 * in the XML, and the handler name that replaced it.
 */
namespace RalneRa.XLL.Ribbons
{
    internal class RibbonPropertyBindingInfo
    {
        public RibbonPropertyBindingInfo(string attributeName, string originalHandler, string mappedHandler)
        {
            this.AttributeName = attributeName;
            this.OriginalHandler = originalHandler;
            this.MappedHandler = mappedHandler;
        }

        public string AttributeName { get; }

        public string OriginalHandler { get; }

        public string MappedHandler { get; }

    }
}
