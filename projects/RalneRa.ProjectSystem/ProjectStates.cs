using System;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem.ProjectServices.Implementation
{
    internal class ReadyState : ProjectState
    {
        private readonly bool isBuilt;

        public ReadyState(Action<ProjectState> navigateToStateAction, bool isBuilt) : base(navigateToStateAction)
        {
            this.isBuilt = isBuilt;
        }

        public override bool IsBuilt => isBuilt;

        public override bool CanBuild => true;

        public override bool CanManageDependencies => true;

        public override bool CanRestore => true;

        public override bool CanPublish => isBuilt;

        public override Task BuildAsync(Func<Task> buildAction)
            => RunAsync(buildAction, new BusyState(navigateToAction, false), new ReadyState(navigateToAction, true), new ReadyState(navigateToAction, false));

        public override Task PublishAsync(Func<Task> publishAction)
            => isBuilt ? RunAsync(publishAction, new BusyState(navigateToAction, true), this, this) : base.PublishAsync(publishAction);

        public override Task RestoreAsync(Func<Task> restoreAction)
            => RunAsync(restoreAction, new BusyState(navigateToAction, false), new ReadyState(navigateToAction, false), this);

        private async Task RunAsync(Func<Task> action, ProjectState busy, ProjectState done, ProjectState failed)
        {
            NavigateTo(busy);
            try
            {
                await action();
            }
            catch
            {
                NavigateTo(failed);
                throw;
            }
            NavigateTo(done);
        }
    }

    internal class BusyState : ProjectState
    {
        private readonly bool publishing;

        public BusyState(Action<ProjectState> navigateToStateAction, bool publishing) : base(navigateToStateAction)
        {
            this.publishing = publishing;
        }

        public override bool IsBusyPublishing => publishing;
    }
}
