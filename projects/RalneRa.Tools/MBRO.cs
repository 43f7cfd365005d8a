using System;

namespace RalneRa.Tools
{
    public class MBRO : MarshalByRefObject, IDisposable
    {
        public bool IsDisposed { get; private set; }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
