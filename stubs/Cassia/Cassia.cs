// Stand-in for the Cassia terminal services library, which is not served here: only the current
// session's id, read from the current process.
using System.Diagnostics;

namespace Cassia
{
    public class TerminalServicesManager
    {
        public TerminalServicesSession CurrentSession => new TerminalServicesSession(Process.GetCurrentProcess().SessionId);
    }

    public class TerminalServicesSession
    {
        public TerminalServicesSession(int sessionId) => SessionId = sessionId;

        public int SessionId { get; }
    }
}
