/*
 * Enums labelling a merge result and the side (base, local or remote) a change came from.
 */
namespace RalneRa.Connectors.UI.Diff;

public enum MergeStatus
{
	NoChange,
	LocalChange,
	RemoteChange,
	Conflict
}

public enum ChangeOrigin
{
	None,
	Base,
	Local,
	Remote
}
