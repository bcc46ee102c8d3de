/*
 * Reads one event log from newest to oldest, returning one EventLogData per ReadEvent call and
 * null once no records remain. The API is chosen at construction from APIType: the classic path
 * walks Entries by a decreasing index, the reader path runs a reverse-direction query for all
 * events. Handles are registered with DisposeBase and released along with it, or at once if
 * construction fails.
 */
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;

namespace lorrevia.com.Bridge.Common
{
    public class EventLogReader : DisposeBase
    {
        private string m_LogName;
        private System.Diagnostics.EventLog m_EventLog;
        /// <summary>
        /// One past the next entry to read; starting at Count means the first read takes the newest
        /// entry, Count-1.
        /// </summary>
        private int m_EventLogCurrentIndex;
        private System.Diagnostics.Eventing.Reader.EventLogReader m_EventLogReader;
        public string LogName { get { return m_LogName; } }
        
        public EventLogReader(string inLogName)
        {
            // Registered before anything is opened so that disposal also covers handles created
            // later in the constructor.
            AddRelease(new ReleaseMethod(doRelease));
            try
            {
                m_LogName = inLogName;

                if (EventLogData.APIType == EventLogData.APITypeCode.Type1)
                {
                    m_EventLog = new System.Diagnostics.EventLog(m_LogName);
                    // Count is taken once, so entries written after construction sit above the
                    // index and are not read.
                    m_EventLogCurrentIndex = m_EventLog.Entries.Count;
                }
                else
                {
                    EventLogQuery aEventLogQuery = new EventLogQuery(m_LogName, PathType.LogName, "*");
                    aEventLogQuery.ReverseDirection = true;
                    m_EventLogReader = new System.Diagnostics.Eventing.Reader.EventLogReader(aEventLogQuery);
                }
            }
            catch
            {
                doRelease();
                throw;
            }
        }
        
        private void doRelease()
        {
            if (m_EventLog != null)
            {
                m_EventLog.Dispose();
                m_EventLog = null;
            }
            if (m_EventLogReader != null)
            {
                m_EventLogReader.Dispose();
                m_EventLogReader = null;
            }
        }
        
        public EventLogData ReadEvent()
        {
            if (m_EventLog == null)
            {
                EventRecord aEventRecord = m_EventLogReader.ReadEvent();
                if (aEventRecord == null)
                {
                    return null;
                }
                else
                {
                    return new EventLogData(aEventRecord);
                }
            }
            else
            {
                // e.g. Count 3 reads indices 2, 1, 0; the next call reaches -1 and returns null,
                // and later calls keep returning null.
                m_EventLogCurrentIndex -= 1;
                if (m_EventLogCurrentIndex < 0)
                {
                    return null;
                }
                else
                {
                    return new EventLogData(m_LogName, m_EventLog.Entries[m_EventLogCurrentIndex]);
                }
            }
        }
    }
}
