namespace RalneRa.Tools
{
    public sealed class None
    {
        public static None Value { get; } = new None();

        private None()
        {
        }
    }
}
