/*
 * Resolves the UI service for a given remote.
 */
namespace RalneRa.Connectors.UI.VM;
public interface IRemoteUIServiceLocator
{
	IRemoteUIService Get(Remote remote);
}
