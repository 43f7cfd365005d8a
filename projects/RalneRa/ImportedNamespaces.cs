// Namespaces the first commit's files import that hold none of the types they use.
namespace RalneRa.Apps.Scripting { }
namespace RalneRa.ProjectSystem.Visitors { }
namespace RalneRa.UI.Main.Commands.QueryCommands { }
namespace RalneRa.UI.Main.Panes { }
namespace RalneRa.UI.Panes.AddNewTask { }
namespace RalneRa.UI.Panes.ConnectionDialogs { }
namespace RalneRa.UI.Panes.LoadFromJSON { }
namespace RalneRa.UI.Panes.LoadFromJSObject { }
