using System.Drawing;

namespace RalneRa.Common.UI
{
    public class ExcelRibbonGroupBinding
    {
        public ExcelRibbonGroupBinding(string text, Bitmap icon)
        {
            Text = text;
            Icon = icon;
        }

        public string Text { get; }
        public Bitmap Icon { get; }
    }
}
