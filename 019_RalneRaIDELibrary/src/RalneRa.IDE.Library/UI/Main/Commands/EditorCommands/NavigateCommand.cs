/*
 * Command that moves through the editor position history kept by the navigation service. One class
 * serves both directions: a constructor flag chooses Back or Forward.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    public class NavigateCommand : RalneRaCommand
    {
        private readonly EditorPositionNavigationService navigationService;
        /// <summary>
        /// Fixed at construction, so back and forward need separate instances.
        /// </summary>
        private readonly bool directionBackward;

        public NavigateCommand(EditorPositionNavigationService navigationService, bool directionBackward, IDialogService dialogService) : base(dialogService)
        {
            this.navigationService = navigationService;
            this.directionBackward = directionBackward;
        }

        /// <summary>
        /// Always enabled; whether there is history to move through is left to the navigation
        /// service.
        /// </summary>
        public override bool CanExecute() => true;

        protected override Task DoExecuteAsync()
        {
            if (directionBackward)
            {
                navigationService.Back();
            }
            else
            {
                navigationService.Foward();
            }

            return Task.CompletedTask;
        }
    }
}
