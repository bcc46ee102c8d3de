// Stand-in for the Windows event log API (System.Diagnostics.Eventing.Reader) that Mono lacks:
// it reads the same local store through System.Diagnostics.EventLog.
namespace System.Diagnostics.Eventing.Reader {
    public enum PathType {
        LogName = 1
    }

    public class EventLogQuery {
        public EventLogQuery(string inPath, PathType inPathType, string inQuery) {
            Path = inPath;
        }

        public string Path { get; private set; }
        public bool ReverseDirection { get; set; }
    }
}
