using System.Collections.Generic;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using Xunit;

namespace RalneRa.Tests.Tools
{
    public class EventAggregatorTests
    {
        [Fact]
        public void Subscribers_get_what_is_sent_and_cancelled_subscriptions_get_nothing()
        {
            var aggregator = new EventAggregator();
            var moduleEvent = new Event<EventData>("ModuleEvent");
            var otherEvent = new Event<EventData>("Other");
            var kept = new List<EventData>();
            var cancelled = new List<EventData>();
            var other = new List<EventData>();

            aggregator.Subscribe(moduleEvent, kept.Add);
            var subscription = aggregator.Subscribe(moduleEvent, cancelled.Add);
            aggregator.Subscribe(otherEvent, other.Add);

            var first = new EventData("Calculated", 1);
            aggregator.Send(moduleEvent, first);
            subscription.Cancel();
            var second = new EventData("Calculated", 2);
            aggregator.Send(moduleEvent, second);

            Assert.Equal(new[] { first, second }, kept);
            Assert.Equal(new[] { first }, cancelled);
            Assert.Empty(other);
        }
    }
}
