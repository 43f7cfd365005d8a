/*
 * Defines a grouping command for context menus whose visibility, enabled state and allowed
 * locations come from its children. It also holds location name constants and an event argument
 * carrying a dialog result. The container does nothing when executed, and it turns a change in any
 * child into three change notifications of its own.
 */
namespace RalneRa.Apps.Contract
{
	using RalneRa.Tools;
	using System;
    using System.Collections.Generic;
	using System.Linq;

    internal class ContainerContextCommand : MBRO, IContextMenuCommand
	{
		public IContextMenuCommand[] ChildCommands { get; }

		/// <summary>
		/// Union of the children's locations with duplicates removed. For example, children
		/// allowing Cell and Cell plus Table yield Cell and Table.
		/// </summary>
		public IReadOnlyCollection<string> AllowedLocations => ChildCommands.SelectMany(c => c.AllowedLocations).Distinct().ToList().AsReadOnly();
		public string Caption { get; set; }
		public string Category { get; set; }
		/// <summary>
		/// True when any child is enabled, and the same holds for Visible below. With no children
		/// both are false, and setting either throws.
		/// </summary>
		public bool Enabled { get => ChildCommands.Any(c => c.Enabled); set => throw new NotSupportedException(); }
		public int FaceId { get; set; } = 0;
		public string MaskResourceName { get; set; }
		public int Order { get; set; } = 0;
		public string PictureResourceName { get; set; }
		public bool Visible { get => ChildCommands.Any(c => c.Visible); set => throw new NotSupportedException(); }

		public event EventHandler<CommandChangedArgs> Changed;

		/// <summary>
		/// Any child change, whatever its property, is reported as a change to ChildCommands,
		/// Visible and Enabled, since those members are computed from the children.
		/// </summary>
		private void ChildCommands_CollectionChanged(object sender, EventArgs e)
		{
			this.Changed?.Invoke(this, new CommandChangedArgs(nameof(ChildCommands)));
			this.Changed?.Invoke(this, new CommandChangedArgs(nameof(IContextMenuCommand.Visible)));
			this.Changed?.Invoke(this, new CommandChangedArgs(nameof(IContextMenuCommand.Enabled)));
		}

		public void Execute()
		{
		}

		public IEnumerable<IContextMenuCommand> GetChildCommands() => this.ChildCommands;

		public ContainerContextCommand(string caption, IReadOnlyCollection<IContextMenuCommand> childCommands)
		{
			Caption = caption;
			// Copied into an array, so the set of children is fixed after construction.
			ChildCommands = childCommands.ToArray();
			ChildCommands.ForEach(c =>
			{
				c.Changed += ChildCommands_CollectionChanged;
			});
		}
		
	}

	public class KnownContextMenuLocations
	{
		public const string Cell = "Cell";
		public const string Table = "List Range Popup";
	}

	public class CloseDialogRequestEventArgs : EventArgs
	{
		public CloseDialogRequestEventArgs(bool? dialogResult)
		{
			this.DialogResult = dialogResult;
		}

		public bool? DialogResult { get; }
	}
}
