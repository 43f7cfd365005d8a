using RalneRa.Tools;

namespace RalneRa.IDE.Library
{
    /// <summary>Where the open documents' editors stand, kept by the editor's line-focus behaviour.</summary>
    public class DocumentPositionsRegistry(EventAggregator eventAggregator)
    {
    }
}
