// Stand-in for the Windows event log API (System.Diagnostics.Eventing.Reader) that Mono lacks:
// it reads the same local store through System.Diagnostics.EventLog.
namespace System.Diagnostics.Eventing.Reader {
    public class EventLogException : Exception {
    }
}
