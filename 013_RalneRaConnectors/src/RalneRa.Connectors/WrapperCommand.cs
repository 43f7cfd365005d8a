/*
 * Context menu command that forwards execution to another app command and mirrors that command's
 * visibility and enabled state.
 */
using RalneRa.Apps;
using System.Collections.Generic;

namespace RalneRa.Connectors
{
    class WrapperCommand : ContextMenuCommand
    {
        private readonly IAppCommand innerCommand;

        public WrapperCommand(IAppCommand innerCommand, string caption, string category, IReadOnlyCollection<string> allowedLocations = null, int order = 100, int faceId = 0, string pictureResourceName = "", string maskResourceName = "")
            : base(caption, allowedLocations, category, order, faceId, pictureResourceName, maskResourceName)
        {
            this.innerCommand = innerCommand;
            // The state is copied only when the inner command raises Changed, not at construction.
            innerCommand.Changed += (s, e) => Update();
        }

        void Update()
        {
            Visible = innerCommand.Visible;
            Enabled = innerCommand.Enabled;
        }

        public override void Execute() => innerCommand.Execute();
    }
}
