namespace RalneRa.Tools
{
    public sealed class Some<T> : Option<T>
    {
        public Some(T value) : base(value)
        {
        }
    }
}
