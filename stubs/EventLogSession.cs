// Stand-in for the Windows event log API (System.Diagnostics.Eventing.Reader) that Mono lacks:
// it reads the same local store through System.Diagnostics.EventLog.
using System.Collections.Generic;

namespace System.Diagnostics.Eventing.Reader {
    public class EventLogSession : IDisposable {
        /// <summary>
        /// The logs in the store.
        /// </summary>
        public IEnumerable<string> GetLogNames() {
            var aLogNames = new List<string>();
            foreach (EventLog aEventLog in EventLog.GetEventLogs()) {
                using (aEventLog) aLogNames.Add(aEventLog.Log);
            }
            return aLogNames;
        }

        public void Dispose() {
        }
    }
}
