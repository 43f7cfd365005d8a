/*
 * Wraps a context-menu command so that Execute runs through a sync runner, while captions, state
 * and the other properties read and write straight through to the wrapped command. Child commands
 * are wrapped recursively once, at construction. The wrapped command's Changed events are raised
 * again with the wrapper as sender, so listeners only need the wrapper.
 */
namespace RalneRa.Apps
{
    using RalneRa.Apps.Contract;
    using RalneRa.Tools;
	using System;
	using System.Linq;
	using System.Collections.Generic;

	public sealed class SyncContextMenuCommandWrapper :
		MBRO,
		IContextMenuCommand
	{
		private readonly IContextMenuCommand cmd;
		private readonly ISyncRunner syncRunner;
		private IContextMenuCommand[] childCommandsWrapped;

		public SyncContextMenuCommandWrapper(IContextMenuCommand cmd, ISyncRunner syncRunner)
        {
			this.cmd = cmd;
            this.syncRunner = syncRunner;

			// Forwarding keeps listeners of the wrapper informed of changes made on the inner
			// command.
			cmd.Changed += Cmd_Changed;

			// The child tree is captured here as an array, so ChildCommands holds exactly the
			// wrappers built at construction.
			childCommandsWrapped = cmd.ChildCommands
				.Select(c => new SyncContextMenuCommandWrapper(c, syncRunner))
				.Cast<IContextMenuCommand>()
				.ToArray();
		}

		private void Cmd_Changed(object sender, CommandChangedArgs e)
		{
			this.Changed?.Invoke(this, e);
		}

		public IReadOnlyCollection<string> AllowedLocations => cmd.AllowedLocations;
		public string Caption { get => cmd.Caption; set => cmd.Caption=value; }
		public string Category { get => cmd.Category; set => cmd.Category = value; }
		public bool Enabled { get => cmd.Enabled; set => cmd.Enabled = value; }
		public int FaceId { get => cmd.FaceId; set => cmd.FaceId = value; }
		public string MaskResourceName { get => cmd.MaskResourceName; set => cmd.MaskResourceName = value; }
		public int Order { get => cmd.Order; set => cmd.Order = value; }
		public string PictureResourceName { get => cmd.PictureResourceName; set => cmd.PictureResourceName = value; }
		public bool Visible { get => cmd.Visible; set => cmd.Visible = value; }

		public IContextMenuCommand[] ChildCommands => childCommandsWrapped;

		public event EventHandler<CommandChangedArgs> Changed;

		public void Execute()
		{
            AsyncHelper.CaptureContext();
            // The inner Execute is handed to the runner as a lambda rather than called directly,
            // so the runner controls where it runs.
            syncRunner.Run(() =>
            {
                cmd.Execute();
            }, true);
		}
	}
}
