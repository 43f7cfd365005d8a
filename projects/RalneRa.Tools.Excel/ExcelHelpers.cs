using System.Globalization;
using System.Text;

namespace RalneRa.Tools.Excel
{
    public static class ExcelHelpers
    {
        public static int ColLettersToIndex(string letters)
        {
            int index = 0;
            foreach (var letter in letters.ToUpperInvariant())
            {
                index = index * 26 + (letter - 'A' + 1);
            }
            return index;
        }

        public static string GetColumnName(int index)
        {
            var name = new StringBuilder();
            for (; index > 0; index = (index - 1) / 26)
            {
                name.Insert(0, (char)('A' + (index - 1) % 26));
            }
            return name.ToString();
        }

        public static int Color(System.Drawing.Color color)
        {
            return System.Drawing.ColorTranslator.ToOle(color);
        }

        public static string GetDateTimeFormat()
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            return format.ShortDatePattern.Replace("M", "m") + " " + format.LongTimePattern.Replace("H", "h").Replace("tt", "AM/PM");
        }
    }
}
