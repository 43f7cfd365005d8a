/*
 * Adapts an app command into a context-menu entry. Menu placement settings go to the base class,
 * clicks are forwarded to the wrapped command, and each Changed event from the wrapped command
 * copies its Visible and Enabled flags onto the menu entry.
 */
using System.Collections.Generic;
using RalneRa.Apps;

namespace RalneRa.Connectors
{
    internal class AppCtxCommandWrapper: ContextMenuCommand
    {
        private readonly IAppCommand innerCommand;

        public AppCtxCommandWrapper(IAppCommand innerCommand,
            string caption,
            string category,
            IReadOnlyCollection<string> allowedLocations = null,
            int order = 100,
            int faceId = 0,
            string pictureResourceName = "",
            string maskResourceName = "") : base(caption, allowedLocations, category, order, faceId, pictureResourceName, maskResourceName)
        {
            this.innerCommand = innerCommand;
            // The flags are copied only when Changed fires, because the constructor does not call
            // Update itself.
            this.innerCommand.Changed += (s, e) => Update();
        }

        private void Update()
        {
            this.Visible = innerCommand.Visible;
            this.Enabled = innerCommand.Enabled;
        }

        public override void Execute()
        {
            innerCommand.Execute();
        }
    }
}
