/*
 * Reasons execution can halt, from breakpoints and steps to exceptions.
 */
namespace RalneRa.Debugger
{	
	public enum StopReason
	{
		BreakpointHit,
		StepComplete,
		Break,
		Detach,
		Exception,
		UnhandledException,
		Other
	}
}
