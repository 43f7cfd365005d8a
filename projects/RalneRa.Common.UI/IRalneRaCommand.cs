using System;
using System.Drawing;
using System.Threading.Tasks;

namespace RalneRa.Common.UI
{
    public interface IRalneRaCommand
    {
        event EventHandler Changed;

        string Text { get; }
        string ScreenTip { get; }
        string SuperTip { get; }
        Uri ImageUri { get; }
        Bitmap Icon { get; }
        bool IsVisible { get; }

        bool CanExecute();
        Task ExecuteAsync();
    }
}
