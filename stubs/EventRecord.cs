// Stand-in for the Windows event log API (System.Diagnostics.Eventing.Reader) that Mono lacks:
// it reads the same local store through System.Diagnostics.EventLog.
namespace System.Diagnostics.Eventing.Reader {
    /// <summary>
    /// One classic entry seen as a record: its type becomes a level, or an audit keyword.
    /// </summary>
    public class EventRecord {
        private const long c_AuditSuccessKeyword = 0x20000000000000L;
        private const long c_AuditFailureKeyword = 0x10000000000000L;
        private EventLogEntry m_EventLogEntry;

        /// <summary>
        /// In this stub an EventRecord is built directly from a classic EventLogEntry; the
        /// library's EventRecord is abstract, and its readers return EventLogRecord instances
        /// instead.
        /// </summary>
        internal EventRecord(string inLogName, EventLogEntry inEventLogEntry) {
            LogName = inLogName;
            m_EventLogEntry = inEventLogEntry;
        }

        public string LogName { get; private set; }

        public string ProviderName {
            get { return m_EventLogEntry.Source; }
        }

        public int Id {
            get { return (int)(m_EventLogEntry.InstanceId & 0xFFFFL); }
        }

        public DateTime? TimeCreated {
            get { return m_EventLogEntry.TimeGenerated; }
        }

        public byte? Level {
            get {
                switch (m_EventLogEntry.EntryType) {
                    case EventLogEntryType.Error:
                        return 2;
                    case EventLogEntryType.Warning:
                        return 3;
                    case EventLogEntryType.Information:
                        return 4;
                    default:
                        return 0;
                }
            }
        }

        public long? Keywords {
            get {
                if (m_EventLogEntry.EntryType == EventLogEntryType.SuccessAudit) return c_AuditSuccessKeyword;
                if (m_EventLogEntry.EntryType == EventLogEntryType.FailureAudit) return c_AuditFailureKeyword;
                return 0;
            }
        }

        public string MachineName {
            get { return m_EventLogEntry.MachineName; }
        }

        public string FormatDescription() {
            return m_EventLogEntry.Message;
        }
    }
}
