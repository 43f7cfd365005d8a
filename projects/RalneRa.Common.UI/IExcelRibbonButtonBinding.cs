using System;
using System.Drawing;

namespace RalneRa.Common.UI
{
    public interface IExcelRibbonButtonBinding : IDisposable
    {
        string Text { get; }
        string ScreenTip { get; }
        string SuperTip { get; }
        Bitmap Icon { get; }
        bool IsEnabled { get; }
        bool IsVisible { get; }
        bool IsPressed { get; }

        void Process(string controlId);
    }
}
