// Stand-in for the Windows event log API (System.Diagnostics.Eventing.Reader) that Mono lacks:
// it reads the same local store through System.Diagnostics.EventLog.
using System.IO;

namespace System.Diagnostics.Eventing.Reader {
    public class EventLogConfiguration : IDisposable {
        private const string c_LocalStorePrefix = "local:";
        private string m_LogName;

        public EventLogConfiguration(string inLogName) {
            m_LogName = inLogName;
        }

        public bool IsEnabled {
            get { return EventLog.Exists(m_LogName); }
        }

        /// <summary>
        /// The log's folder in the store that MONO_EVENTLOG_TYPE names; no .evtx file.
        /// </summary>
        public string LogFilePath {
            get {
                string aStore = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") ?? string.Empty;
                if (aStore.StartsWith(c_LocalStorePrefix)) aStore = aStore.Substring(c_LocalStorePrefix.Length);
                return Path.Combine(aStore, m_LogName);
            }
        }

        public void Dispose() {
        }
    }
}
