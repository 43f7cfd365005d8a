namespace RalneRa.Tools
{
    public class Event<T>
    {
        public Event(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
