/*
 * View model of the object explorer, exposing the list of top-level nodes that the view binds to.
 * The constructor builds or reuses that list at once. Node lists are cached per value of the
 * script's Catalog, so a catalog seen before gets back its same nodes.
 */
using System.Collections.Generic;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Panes.ObjectExplorer.Nodes;
using Thingie.WPF;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer
{
  public class ObjectExplorerVM:ChangeNotifierBase
  {
    private readonly IDialogService dialogService;
    private readonly IExcelAccessor excelAccessor;
    private readonly EventAggregator eventAggregator;
    private readonly Dictionary<object, List<NodeVM>> nodesCache = new Dictionary<object, List<NodeVM>>();
    public List<NodeVM> Nodes { get; set; }
    public InteractiveScript Script { get; }

    public ObjectExplorerVM(InteractiveScript script, IDialogService dialogService, IExcelAccessor excelAccessor, EventAggregator eventAggregator)
    {
      Script = script;
      this.dialogService = dialogService;
      this.excelAccessor = excelAccessor;
      this.eventAggregator = eventAggregator;
      UpdateNodes();
    }

    private void UpdateNodes()
    {
      // A new object is used as the key when Catalog is null, since a dictionary key cannot be
      // null.
      var hasOpenDb = Script.Catalog ?? new object();
      
      if (nodesCache.ContainsKey(hasOpenDb))
      {
        Nodes = nodesCache[hasOpenDb];
      }
      else
      {
        Nodes = nodesCache[hasOpenDb] = new List<NodeVM>()
        {
          new RootNode(eventAggregator, Script, dialogService, excelAccessor)
        };
      }
    }
  }
}
