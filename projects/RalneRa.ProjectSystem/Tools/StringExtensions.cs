using System.IO;
using System.Text;

namespace RalneRa.ProjectSystem.Tools
{
    public static class StringExtensions
    {
        public static Stream ToStream(this string text, Encoding encoding) => new MemoryStream(encoding.GetBytes(text));
    }
}
