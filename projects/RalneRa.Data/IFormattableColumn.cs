using System.Collections.Generic;
using System.Drawing;

namespace RalneRa.Data
{
    /// <summary>A column whose cells are coloured by their value.</summary>
    public interface IFormattableColumn : ITabularColumn
    {
        Dictionary<object, ColorFormattingInfo> ColorMapping { get; }
    }

    public class ColorFormattingInfo
    {
        public ColorFormattingInfo(Color foreColor, Color backColor)
        {
            ForeColor = foreColor;
            BackColor = backColor;
        }

        public Color ForeColor { get; }
        public Color BackColor { get; }
    }
}
