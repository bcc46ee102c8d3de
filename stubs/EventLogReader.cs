// Stand-in for the Windows event log API (System.Diagnostics.Eventing.Reader) that Mono lacks:
// it reads the same local store through System.Diagnostics.EventLog.
namespace System.Diagnostics.Eventing.Reader {
    /// <summary>
    /// Reads the entries that the log held when it was opened, newest first when the query asks.
    /// </summary>
    public class EventLogReader : IDisposable {
        private string m_LogName;
        private EventLog m_EventLog;
        private int m_Count;
        private int m_ReadCount;
        private bool m_ReverseDirection;

        public EventLogReader(EventLogQuery inEventLogQuery) {
            m_LogName = inEventLogQuery.Path;
            m_ReverseDirection = inEventLogQuery.ReverseDirection;
            m_EventLog = new EventLog(m_LogName);
            m_Count = m_EventLog.Entries.Count;
        }

        public EventRecord ReadEvent() {
            if (m_ReadCount >= m_Count) return null;
            int aIndex = m_ReverseDirection ? m_Count - 1 - m_ReadCount : m_ReadCount;
            m_ReadCount++;
            return new EventRecord(m_LogName, m_EventLog.Entries[aIndex]);
        }

        public void Dispose() {
            m_EventLog.Dispose();
        }
    }
}
