using System;
using System.Collections.Generic;

namespace RalneRa.Apps.Contract
{
    public interface IContextMenuCommand
    {
        IReadOnlyCollection<string> AllowedLocations { get; }
        string Caption { get; set; }
        string Category { get; set; }
        bool Enabled { get; set; }
        int FaceId { get; set; }
        string MaskResourceName { get; set; }
        int Order { get; set; }
        string PictureResourceName { get; set; }
        bool Visible { get; set; }
        IContextMenuCommand[] ChildCommands { get; }

        event EventHandler<CommandChangedArgs> Changed;

        void Execute();
    }
}
