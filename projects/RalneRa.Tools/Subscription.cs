using System;

namespace RalneRa.Tools
{
    public class Subscription
    {
        private readonly Action cancel;

        public Subscription(Action cancel)
        {
            this.cancel = cancel;
        }

        public void Cancel() => cancel();
    }
}
