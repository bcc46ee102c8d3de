/*
 * Writes information, warning and error entries to the Windows event log under one event source,
 * making sure the source is registered first. Static CreateEventSource overloads register sources
 * ahead of time, by default in the Application log; the constructors take the source from a caller
 * object's assembly name, an Assembly or a string, and attach it to a new or supplied EventLog.
 * Registration checks SourceExists, takes a named WaitMutex per source and checks again, so
 * concurrent callers register a source once. Messages over 30000 characters are truncated with a
 * marker line.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace lorrevia.com.Bridge.Common {
    public class EventLogWriter : DisposeBase {
        /// <summary>
        /// Log used for new sources unless a caller passes another log name.
        /// </summary>
        private const string c_EventTypeApplication = "Application";
        private string m_EventSource;
        private System.Diagnostics.EventLog m_EventLog;

        private static void doCreateEventSource(string inEventSource, string inEventType) {
            if (System.Diagnostics.EventLog.SourceExists(inEventSource)) return;

            // The mutex name includes the source, so registrations of different sources do not
            // wait on each other; the second check skips creation if another holder registered it
            // meanwhile.
            using (new WaitMutex("lorrevia.com.Bridge.Common.EventLogWriter." + inEventSource)) {
                if (System.Diagnostics.EventLog.SourceExists(inEventSource)) return;
                try {
                    System.Diagnostics.EventLog.CreateEventSource(inEventSource, inEventType);

                } catch (Exception e) {
                    // A failed CreateEventSource is ignored when the source exists anyway;
                    // otherwise it becomes a UserException naming the source and log, followed by
                    // the original message.
                    if (!System.Diagnostics.EventLog.SourceExists(inEventSource)) {
                        throw new UserException("CreateEventError:" + inEventSource + "/" + inEventType + System.Environment.NewLine + System.Environment.NewLine + UserException.GetExceptionMessage(e));
                    }
                }
            }
        }

        #region シェアドクラスの操作
        //==========================
        // シェアドクラスの操作
        //==========================

        public static void CreateEventSource(string inEventSource, string inEventType) {
            doCreateEventSource(inEventSource, inEventType);
        }

        /// <summary>
        /// Registers the shared AppBridgeEventSource as well as the given source, both in
        /// Application.
        /// </summary>
        public static void CreateEventSource(string inEventSource) {
            doCreateEventSource(BRGEnvironments.AppBridgeEventSource, c_EventTypeApplication);
            doCreateEventSource(inEventSource, c_EventTypeApplication);
        }

        public static void CreateEventSource(Type inResourceType) {
            doCreateEventSource(BRGEnvironments.AppBridgeEventSource, c_EventTypeApplication);
            // Registers every source that ResourceBase.GetEventSources returns for the type.
            doCreateEventSources(ResourceBase.GetEventSources(inResourceType));
        }

        private static void doCreateEventSources(string[] inEventSources) {
            foreach (string aEventSource in inEventSources) {
                doCreateEventSource(aEventSource, c_EventTypeApplication);
            }
        }

        #endregion //シェアドクラスの操作

        #region インスタンスの生成と破棄
        //=========================
        // インスタンスの生成と破棄
        //=========================

        public EventLogWriter(object inCallingObject) {
            // Registered before the EventLog exists; on failure doRelease also runs at once and
            // the exception is rethrown.
            AddRelease(new ReleaseMethod(doRelease));
            try {
                // The source is the assembly's simple name, e.g. an object from an assembly named
                // Sample.Tools gives Sample.Tools.
                m_EventSource = inCallingObject.GetType().Assembly.GetName().Name;
                m_EventLog = new System.Diagnostics.EventLog();
                m_EventLog.Source = m_EventSource;
                doCreateEventSource(m_EventSource, c_EventTypeApplication);

            } catch {
                doRelease();
                throw;
            }
        }

        public EventLogWriter(object inCallingObject, System.Diagnostics.EventLog inEventLog) {
            AddRelease(new ReleaseMethod(doRelease));
            try {
                m_EventSource = inCallingObject.GetType().Assembly.GetName().Name;
                // The supplied EventLog is taken over: its Source is overwritten and it is
                // disposed with this writer, or at once if construction fails.
                m_EventLog = inEventLog;
                m_EventLog.Source = m_EventSource;
                doCreateEventSource(m_EventSource, c_EventTypeApplication);

            } catch {
                doRelease();
                throw;
            }
        }

        public EventLogWriter(Assembly inAssembly) {
            AddRelease(new ReleaseMethod(doRelease));
            try {
                m_EventSource = inAssembly.GetName().Name;
                m_EventLog = new System.Diagnostics.EventLog();
                m_EventLog.Source = m_EventSource;
                doCreateEventSource(m_EventSource, c_EventTypeApplication);

            } catch {
                doRelease();
                throw;
            }
        }

        public EventLogWriter(Assembly inAssembly, System.Diagnostics.EventLog inEventLog) {
            AddRelease(new ReleaseMethod(doRelease));
            try {
                m_EventSource = inAssembly.GetName().Name;
                m_EventLog = inEventLog;
                m_EventLog.Source = m_EventSource;
                doCreateEventSource(m_EventSource, c_EventTypeApplication);

            } catch {
                doRelease();
                throw;
            }
        }

        public EventLogWriter(string inEventSource) {
            AddRelease(new ReleaseMethod(doRelease));
            try {
                m_EventSource = inEventSource;
                m_EventLog = new System.Diagnostics.EventLog();
                m_EventLog.Source = m_EventSource;
                doCreateEventSource(m_EventSource, c_EventTypeApplication);

            } catch {
                doRelease();
                throw;
            }
        }

        /// <summary>
        /// The only constructor that lets the caller pick the log the source is registered in.
        /// </summary>
        public EventLogWriter(string inEventSource, string inEventType) {
            AddRelease(new ReleaseMethod(doRelease));
            try {
                m_EventSource = inEventSource;
                m_EventLog = new System.Diagnostics.EventLog();
                m_EventLog.Source = m_EventSource;
                doCreateEventSource(m_EventSource, inEventType);

            } catch {
                doRelease();
                throw;
            }
        }

        public EventLogWriter(string inEventSource, System.Diagnostics.EventLog inEventLog) {
            AddRelease(new ReleaseMethod(doRelease));
            try {
                m_EventSource = inEventSource;
                m_EventLog = inEventLog;
                m_EventLog.Source = m_EventSource;
                doCreateEventSource(m_EventSource, c_EventTypeApplication);

            } catch {
                doRelease();
                throw;
            }
        }

        /// <summary>
        /// Disposes whichever EventLog was used, created here or supplied; the EventLog property
        /// then returns null.
        /// </summary>
        private void doRelease() {
            if (m_EventLog != null) {
                m_EventLog.Dispose();
                m_EventLog = null;
            }
        }
        #endregion //インスタンスの生成と破棄


        #region プロパティー
        //==================
        // プロパティー
        //==================

        /// <summary>
        /// EventSource
        /// </summary>
        public string EventSource {
            get { return m_EventSource; }
        }

        /// <summary>
        /// EventLog
        /// </summary>
        public System.Diagnostics.EventLog EventLog {
            get { return m_EventLog; }
        }
        #endregion //プロパティ

        #region メソッド
        //==============
        // メソッド
        //==============
        public void WriteInformationMessage(int inMessageCode, string inMessage) {
            // inMessageCode becomes the event ID of the entry.
            EventLog.WriteEntry(doGetEventLogMessage(inMessage), EventLogEntryType.Information, inMessageCode);
        }

        /// <summary>
        /// Text of 30000 characters or fewer passes unchanged; e.g. 35000 characters keep the first
        /// 30000, then three line breaks and the marker line.
        /// </summary>
        private string doGetEventLogMessage(string inMessage) {
            if (inMessage.Length <= 30000) return inMessage;

            string aMessage = inMessage.Substring(0, 30000);
            return aMessage + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + "*** EvnetLog Maximum Message Over ***";
        }

        public void WriteWarningMessage(int inMessageCode, string inMessage) {
            EventLog.WriteEntry(doGetEventLogMessage(inMessage), EventLogEntryType.Warning, inMessageCode);
        }

        public void WriteErrorMessage(int inMessageCode, string inMessage) {
            EventLog.WriteEntry(doGetEventLogMessage(inMessage), EventLogEntryType.Error, inMessageCode);
        }

        #endregion //メソッド
    }
}
