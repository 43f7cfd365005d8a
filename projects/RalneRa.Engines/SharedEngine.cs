using System.Threading;

namespace RalneRa.Engines
{
    public class SharedEngine : EngineWrapperBase
    {
        private int refCount = 1;

        public SharedEngine(IEngine innerEngine) : base(innerEngine)
        {
        }

        public void IncrementRefCount()
        {
            Interlocked.Increment(ref refCount);
        }

        public override void Disconnect()
        {
            if (Interlocked.Decrement(ref refCount) == 0)
                base.Disconnect();
        }
    }
}
