using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.Tools.NodeCommands
{
    public class DeleteCommand(NodeVM node) : ContextCommand
    {
        public override string Text => "Delete";
        public override bool CanExecute(object parameter) => node.CanDelete();
        public override void Execute(object parameter) => node.Delete();
    }

    /// <summary>Puts the node's name into in-place editing; the tree renames the node when the edit is committed.</summary>
    public class RenameCommand(NodeVM node) : ContextCommand
    {
        public override string Text => "Rename";
        public override bool CanExecute(object parameter) => node.CanRename();
        public override void Execute(object parameter) => node.IsInEditMode = true;
    }

    public class ActivateCommand(NodeVM node) : ContextCommand
    {
        public override string Text => "Open";
        public override bool CanExecute(object parameter) => node.CanActivate();
        public override void Execute(object parameter) => node.Activate();
    }

    public class GoToCommand(NodeVM node) : ContextCommand
    {
        public override string Text => "Go to";
        public override bool CanExecute(object parameter) => node.CanSelect();
        public override void Execute(object parameter) => node.Select();
    }
}
