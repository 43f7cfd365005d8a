using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Tools
{
    public class EventAggregator
    {
        private readonly Dictionary<object, List<Delegate>> handlers = new Dictionary<object, List<Delegate>>();

        public Subscription Subscribe<T>(Event<T> ev, Action<T> handler)
        {
            lock (handlers)
            {
                if (!handlers.TryGetValue(ev, out var eventHandlers))
                    handlers[ev] = eventHandlers = new List<Delegate>();
                eventHandlers.Add(handler);
            }
            return new Subscription(() =>
            {
                lock (handlers)
                    handlers[ev].Remove(handler);
            });
        }

        public void Send<T>(Event<T> ev, T data = default)
        {
            Action<T>[] eventHandlers;
            lock (handlers)
                eventHandlers = handlers.TryGetValue(ev, out var list) ? list.Cast<Action<T>>().ToArray() : new Action<T>[0];
            foreach (var handler in eventHandlers)
                handler(data);
        }
    }
}
