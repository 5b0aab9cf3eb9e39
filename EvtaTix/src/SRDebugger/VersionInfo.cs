/*
 * Holds the debugger's version string as a compile-time constant.
 */
namespace SRDebugger
{
	public static class VersionInfo
	{
		public const string Version = "1.4.7";
	}
}
