/*
 * Exposes the debugger library's version string as a compile-time constant.
 */
namespace SRDebugger
{
    public static class VersionInfo
    {
        public const string Version = "1.7.1";
    }
}
