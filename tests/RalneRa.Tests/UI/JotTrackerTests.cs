using System;
using System.IO;
using Jot;
using Jot.Configuration.Attributes;
using Jot.Storage;
using Xunit;

namespace RalneRa.Tests.UI
{
    public class JotTrackerTests
    {
        public class Settings
        {
            public string Name { get; set; }
            public int Size { get; set; }
            [Trackable]
            public string Font { get; set; }
            public string NotTracked { get; set; }
            public event EventHandler Closing;
            public void Close() => Closing?.Invoke(this, EventArgs.Empty);
        }

        private static Tracker NewTracker(string folder)
        {
            var tracker = new Tracker(new JsonFileStore(folder));
            tracker.Configure<Settings>()
                .Id(s => s.Name)
                .Properties(s => new { s.Size })
                .PersistOn(nameof(Settings.Closing));
            return tracker;
        }

        [Fact]
        public void TrackedProperties_ArePersistedOnEvent_AndAppliedOnTrack()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var first = new Settings { Name = "a" };
            NewTracker(folder).Track(first);
            first.Size = 14;
            first.Font = "Arial";
            first.NotTracked = "x";
            first.Close();

            var tracker = NewTracker(folder);
            var second = new Settings { Name = "a" };
            var other = new Settings { Name = "b" };
            tracker.Track(second);
            tracker.Track(other);

            Assert.Equal(14, second.Size);
            Assert.Equal("Arial", second.Font);
            Assert.Null(second.NotTracked);
            Assert.Equal(0, other.Size);
        }
    }
}
