/*
 * An immutable thread snapshot holding an id, a method name and an active flag.
 */
namespace RalneRa.Debugger
{
    public class Thread
    {
        public Thread(int id, string method, bool isActive)
        {
            Id = id;
            Method = method;
            IsActive = isActive;
        }

        public int Id { get; }
        public string Method { get; }
        public bool IsActive { get; }
    }
}
