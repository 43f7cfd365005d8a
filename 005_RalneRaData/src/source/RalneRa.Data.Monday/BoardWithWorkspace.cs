/*
 * Adds the board's workspace, read from the JSON "workspace" field, to the basic board model.
 */
namespace RalneRa.Data.Monday;

using Newtonsoft.Json;

public class BoardWithWorkspace : BoardBasic {
	#region Properties

	[JsonProperty("workspace")] public Workspace Workspace { get; set; }

	#endregion
}
