/*
 * Explorer node for a plain text file in a project. The file can be renamed, opened in the
 * workspace, moved only under a code folder, and removed from its project. Filtering treats quoted
 * search segments as text to find in the file's contents and passes the other segments to the
 * inherited name filter; a node must satisfy both.
 */
using System.Linq;
using RalneRa.ProjectSystem;
using RalneRa.Model;
using RalneRa.Apps.Contract;
using RalneRa.Tools.NodeCommands;
using RalneRa.Model.Menu;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
  internal class TxtFileNode : ProjectItemNode
  {
    private readonly Workspace2 workspace;
    public TxtFileItem Document { get; private set; }

    public TxtFileNode(Workspace2 workspace, TxtFileItem document, IDialogService dialogService) : base(document, dialogService)
    {
      this.workspace = workspace;
      Document = document;
      ContextCommands.Add(new ActivateCommand(this));
    }

    public override bool CanRename()
    {
      return true;
    }

    protected override void DoRename(string oldName, string newName)
    {
      Document.Rename(newName);
    }

    public override bool CanActivate()
    {
      return true;
    }

    public override bool CanMove(NodeVM proposedParent)
    {
      // Code folders are the only accepted drop targets, and Move relies on this check having
      // passed first.
      return proposedParent is CodeFolderNode;
    }

    public override void Activate()
    {
      workspace.OpenDocumentAsync(Document);
    }

    public override void Move(NodeVM newParent)
    {
      // The new path is built from the target folder's path, the node's current name and the
      // document's extension. If newParent were not a CodeFolderNode, the as-cast would yield null
      // and reading Path would throw.
      var newPath = Document.Project.PathResolver.ConstructPath((newParent as CodeFolderNode).Path, Name, Document.Extension);
      Document.Project.MoveItem(Document, newPath);
    }

    protected override bool SatisfiesFilter(System.Collections.Generic.IEnumerable<string> filterSegments, System.Collections.Generic.List<string> nodePathSegments)
    {
      var extendedFilterSegments = filterSegments.Select(fs => new {Segment = fs, IsTextSearch = fs.StartsWith("\"")});

      var regularFilterSegmets = extendedFilterSegments.Where(s => !s.IsTextSearch).Select(s => s.Segment);
      var contentFilterSegmets = extendedFilterSegments.Where(seg => seg.IsTextSearch).Select(fs => fs.Segment.Trim('"').ToLower()).ToList();

      var nodeNameSatisfiesRegularFilter = base.SatisfiesFilter(regularFilterSegmets, nodePathSegments);
      var contentsToLower = Document.Contents.ToLower();
      // Both sides are lowercased, so content matching ignores case. With no quoted segments, All
      // returns true and only the name filter decides.
      var nodeContentsSatisfyContentFilter = contentFilterSegmets.All(fs => contentsToLower.Contains(fs.Trim('"')));
      return nodeNameSatisfiesRegularFilter &&
             nodeContentsSatisfyContentFilter;
    }

    protected override void DoDelete()
    {
      Document.Project.RemoveContentItem(Document);
    }
  }
}
