/*
 * Base for a project's states: every capability flag defaults to false and every action throws
 * InvalidOperationException, so a derived state overrides only what it allows. A state never
 * replaces itself; it calls NavigateTo, which passes the new state to the callback supplied at
 * construction, and the owner of that callback keeps the current state.
 */
using System;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem
{
    public abstract class ProjectState
    {
        protected readonly Action<ProjectState> navigateToAction;

        public virtual bool IsBuilt => false;

        public virtual bool CanBuild => false;

        public virtual bool CanManageDependencies => false;

        public virtual bool CanPublish => false;

        public virtual bool IsBusyPublishing => false;

        public virtual bool CanRestore => false;

        public ProjectState(Action<ProjectState> navigateToStateAction)
        {
            navigateToAction = navigateToStateAction;
        }

        public virtual Task BuildAsync(Func<Task> buildAction)
        {
            // The message uses the runtime type, so it names the derived state that refused the
            // build.
            throw new InvalidOperationException($"Cannot perform build from state {this.GetType().Name}");
        }

        public virtual Task PublishAsync(Func<Task> publishAction)
        {
            throw new InvalidOperationException($"Cannot complete publish from state {this.GetType().Name}");
        }
        
        public virtual Task RestoreAsync(Func<Task> restoreAction)
        {
            throw new InvalidOperationException($"Cannot complete restore from state {this.GetType().Name}");
        }

        /// <summary>
        /// Derived states call this to move on after an action.
        /// </summary>
        protected void NavigateTo(ProjectState newState)
        {
            navigateToAction(newState);
        }
    }
}
