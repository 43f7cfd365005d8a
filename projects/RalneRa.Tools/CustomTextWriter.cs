using System;
using System.IO;
using System.Text;

namespace RalneRa.Tools
{
    public class CustomTextWriter : TextWriter
    {
        private readonly Action<string> writeLine;
        private readonly StringBuilder line = new StringBuilder();

        public CustomTextWriter(Action<string> writeLine)
        {
            this.writeLine = writeLine;
        }

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            if (value == '\n')
            {
                writeLine(line.ToString().TrimEnd('\r'));
                line.Clear();
            }
            else
            {
                line.Append(value);
            }
        }
    }
}
