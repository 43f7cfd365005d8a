using Jot;
using NLog;
using Unity;
using Unity.Builder;
using Unity.Extension;
using Unity.Strategies;

namespace RalneRa.IDE.Library.Tools
{
    /// <summary>Hands every object the container builds to the Jot tracker, which applies and persists its tracked settings.</summary>
    public class TrackingExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Context.Strategies.Add(new TrackingStrategy(), UnityBuildStage.PostInitialization);
        }

        private class TrackingStrategy : BuilderStrategy
        {
            public override void PostBuildUp(ref BuilderContext context)
            {
                if (context.Existing != null && !(context.Existing is Tracker))
                    ((IUnityContainer)context.Container).Resolve<Tracker>().Track(context.Existing);
            }
        }
    }

    /// <summary>Writes each registration of the container to the log.</summary>
    public class RegistrationTrackingExtension : UnityContainerExtension
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        protected override void Initialize()
        {
            Context.Registering += (s, e) => logger.Trace($"Registered {e.TypeFrom?.Name ?? e.TypeTo?.Name} -> {e.TypeTo?.Name}");
            Context.RegisteringInstance += (s, e) => logger.Trace($"Registered instance of {e.RegisteredType.Name}");
        }
    }
}
