/*
 * Build kinds with distinct single-bit values, 1 and 2, so both can be OR-ed.
 */
namespace Lorvezo.ContinuousIntegration
{
	public enum BuildType
	{
		Debug = 1,
		Release = 1 << 1
	}
}
