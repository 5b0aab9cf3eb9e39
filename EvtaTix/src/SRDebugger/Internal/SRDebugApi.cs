/*
 * Builds the bug report address at compile time by joining the protocol, host and path constants.
 */
namespace SRDebugger.Internal
{
    public static class SRDebugApi
    {
        public const string Protocol = "http://";

        public const string EndPoint = Protocol + "srdebugger.stompyrobot.uk";

        public const string BugReportEndPoint = EndPoint + "/report/submit";
    }

}
