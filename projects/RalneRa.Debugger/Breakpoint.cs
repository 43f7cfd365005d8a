namespace RalneRa.Debugger
{
    public class Breakpoint
    {
        public Breakpoint(string path, int line)
        {
            Path = path;
            Line = line;
        }

        public string Path { get; }

        public int Line { get; }
    }
}
