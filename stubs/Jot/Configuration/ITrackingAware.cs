// Stand-in for the Jot library (not served here): an object that adds to its own tracking configuration.
namespace Jot.Configuration
{
    public interface ITrackingAware
    {
        void ConfigureTracking(TrackingConfiguration configuration);
    }
}
