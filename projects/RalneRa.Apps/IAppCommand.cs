using System;

namespace RalneRa.Apps
{
    public interface IAppCommand
    {
        bool Visible { get; }
        bool Enabled { get; }

        event EventHandler Changed;

        void Execute();
    }
}
