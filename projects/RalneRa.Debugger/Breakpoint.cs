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

        public override bool Equals(object obj)
        {
            return obj is Breakpoint b && b.Path == Path && b.Line == Line;
        }

        public override int GetHashCode()
        {
            return HashHelper.GetCompositeHashCode(GetType(), Path, Line);
        }

        public static bool operator ==(Breakpoint a, Breakpoint b) => Equals(a, b);

        public static bool operator !=(Breakpoint a, Breakpoint b) => !Equals(a, b);
    }
}
