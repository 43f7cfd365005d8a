/*
 * Target states; Stopped is an alias of Paused, so the two compare equal.
 */
namespace RalneRa.Debugger
{	
	public enum TargetState
	{
		Detached,
		Running,
		Paused,
		Stopped = Paused,
		Busy
	}
}
