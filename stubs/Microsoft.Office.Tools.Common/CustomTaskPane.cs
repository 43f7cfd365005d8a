// Stand-in for VSTO's Microsoft.Office.Tools (not served; it needs Office and the VSTO runtime): a custom task pane that an
// add-in docks into an Excel window. It holds its control, title, dock position, size and visibility, and raises its events
// when the position or the visibility changes; nothing is drawn.
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane
    {
        private MsoCTPDockPosition dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
        private bool visible;

        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public int Height { get; set; }
        public int Width { get; set; }

        public MsoCTPDockPosition DockPosition
        {
            get => dockPosition;
            set
            {
                if (dockPosition == value)
                    return;
                dockPosition = value;
                DockPositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value)
                    return;
                visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler DockPositionChanged;
        public event EventHandler VisibleChanged;
    }
}
