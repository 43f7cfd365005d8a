/*
 * Hooks a Unity build strategy into the container, so every object the container builds that
 * implements IBindable is handed to one shared ComponentBinder right after it is built.
 */
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using Unity;
using Unity.Builder;
using Unity.Extension;
using Unity.Strategies;
using System;

namespace RalneRa.Apps
{
    sealed class BindingExtension : UnityContainerExtension
    {
        /// <summary>
        /// Stays null until the first IBindable object is built, because the binder is created
        /// lazily.
        /// </summary>
        public ComponentBinder ComponentBinder { get; private set; }

        protected override void Initialize()
        {
            Context.Strategies.Add(new BindingStrategy(Container, b => ComponentBinder = b), UnityBuildStage.Initialization);
        }

        class BindingStrategy : BuilderStrategy
        {
            private readonly Lazy<ComponentBinder> componentBinderLazy;

            public BindingStrategy(Unity.IUnityContainer container, Action<ComponentBinder> onBinderCreated)
            {
                // The data context, hook, aggregator and logger are resolved on first use rather
                // than at registration. Lazy's default thread-safe mode makes sure only one binder
                // is created.
                componentBinderLazy = new Lazy<ComponentBinder>(() =>
                {
                    var binder = new ComponentBinder(container.Resolve<IDataContext>(), container.Resolve<IEventHandlerHook>(), container.Resolve<EventAggregator>(), container.Resolve<IRalneRaLogger>());
                    onBinderCreated(binder);
                    return binder;
                });
            }

            public override void PostBuildUp(ref BuilderContext context)
            {
                base.PostBuildUp(ref context);
                // Objects that do not implement IBindable pass through untouched.
                if (context.Existing is IBindable bindable)
                {
                    componentBinderLazy.Value.Bind(bindable);
                }
            }
        }
    }
}
