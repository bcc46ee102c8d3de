/*
 * Builds a list of the machine's event logs, each with log name, display name and a flag for the
 * standard logs System, Application, Security and Setup. The classic API's enumeration is always
 * taken; on Type2 systems, logs from an EventLogSession are added when enabled, backed by an .evtx
 * file and not already present under a case-insensitive name. Lists are sorted standard logs
 * first, then by display name and log name. Two caches, one full and one classic-only, are filled
 * on first read and never refreshed by this code.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common
{
    public class EventLogMember
    {
        private static EventLogMember[] s_EventLogMembers;
        private static EventLogMember[] s_EventLogMembers_OldAPI;


        public static EventLogMember[] EventLogMembers
        {
            get
            {
                if (s_EventLogMembers == null)
                {
                    // Starting from the classic list keeps its display names; logs added from the
                    // session use their log name as display name.
                    var aEventLogMembers = doGetEventMemberList_OldAPI();

                    // Windows7/WindowsServer2008/Vista
                    // Windows8.1/WindowsServer2012/8
                    // Windows10/WindowsServer2016
                    if (EventLogData.APIType == EventLogData.APITypeCode.Type2)
                    {
                        using (var aEventLogSession = new EventLogSession())
                        {
                            foreach (string aLogName in aEventLogSession.GetLogNames())
                            {
                                if (doCheckEventLogConfiguration(aLogName))
                                {
                                    // e.g. Application, already found by the classic enumeration,
                                    // is skipped here even if the session reports it in different
                                    // case.
                                    if (!doFindLogName(aEventLogMembers, aLogName)) aEventLogMembers.Add(new EventLogMember(aLogName));
                                }
                            }
                        }
                    }

                    // ソートして返却
                    aEventLogMembers.Sort(Compare);
                    s_EventLogMembers = aEventLogMembers.ToArray();  //必ず配列として返す。
                }
                return s_EventLogMembers;
            }
        }

        /// <summary>
        /// False for disabled logs, for logs not stored in an .evtx file and for any
        /// EventLogException while reading the configuration; other exceptions are rethrown.
        /// </summary>
        private static bool doCheckEventLogConfiguration(string inLogName)
        {
            try
            {
                using (var aEventLogConfiguration = new EventLogConfiguration(inLogName))
                {
                    if (!aEventLogConfiguration.IsEnabled) return false;  // 有効化されていないので、操作に使用しない。

                    // 拡張子を確認し、evtx(Event Log の拡張子)でない場合は情報取得に失敗するので除外する。
                    if (!aEventLogConfiguration.LogFilePath.EndsWith(".evtx"))
                    {
                        return false;
                    }
                }

                return true;  // 有効で正常な動作を期待するEventLog

            }
            catch (EventLogException)
            {
                return false;
            }
            catch
            {
                throw;
            }
        }
        
        /// <summary>
        /// Linear, case-insensitive search of a list that is still being built.
        /// </summary>
        private static bool doFindLogName(List<EventLogMember> inEventLogMemberList, string inLogName)
        {
            foreach (EventLogMember aEventLogMember in inEventLogMemberList)
            {
                if (string.Compare(inLogName, aEventLogMember.LogName, true) == 0) return true;
            }
            return false;
        }
        
        /// <summary>
        /// Reading EventLogMembers here builds and caches the full list on the first call.
        /// </summary>
        public static bool FindLogNameInEventLogMembers(string inLogName)
        {
            foreach (EventLogMember aEventLogMember in EventLogMembers)
            {
                if (string.Compare(inLogName, aEventLogMember.LogName, true) == 0) return true;
            }
            return false;
        }


        /// <summary>
        /// Cached separately from EventLogMembers, so reading one never fills the other.
        /// </summary>
        public static EventLogMember[] EventLogMembers_OldAPI
        {
            get
            {
                if (s_EventLogMembers_OldAPI == null)
                {
                    var aEventLogMembers = doGetEventMemberList_OldAPI();
                    aEventLogMembers.Sort(Compare);
                    s_EventLogMembers_OldAPI = aEventLogMembers.ToArray();
                }
                return s_EventLogMembers_OldAPI;
            }
        }

        private static List<EventLogMember> doGetEventMemberList_OldAPI()
        {
            var aEventLogMembers = new List<EventLogMember>();

            // Each EventLog is disposed after its Log and LogDisplayName strings have been copied
            // into a new member.
            foreach (EventLog aEventLog in EventLog.GetEventLogs())
            {
                using (aEventLog)
                {
                    aEventLogMembers.Add(new EventLogMember(aEventLog.Log, aEventLog.LogDisplayName));
                }
            }

            // 返却
            return aEventLogMembers;
        }
        
        /// <summary>
        /// Case-insensitive, so "SYSTEM" or "Setup" count as standard; any other name returns
        /// false.
        /// </summary>
        public static bool CheckStandardEventLog(string inLogName)
        {
            // 標準 Windows EventLog
            if (CheckSystemEventLog(inLogName))
            {
                return true;
            }

            // 標準 Windows EventLog
            if (CheckApplicationEventLog(inLogName))
            {
                return true;
            }

            // 標準 Windows EventLog
            if (CheckSecurityEventLog(inLogName))
            {
                return true;
            }

            // 標準 Windows EventLog (Vistaまで使用された)
            if (string.Compare(inLogName, "setup", true) == 0)
            {
                return true;
            }

            return false;
        }

        public static bool CheckSystemEventLog(string inLogName)
        {
            if (string.Compare(inLogName, "system", true) == 0) return true;
            return false;
        }
        
        public static bool CheckApplicationEventLog(string inLogName)
        {
            if (string.Compare(inLogName, "application", true) == 0) return true;
            return false;
        }
        
        public static bool CheckSecurityEventLog(string inLogName)
        {
            if (string.Compare(inLogName, "security", true) == 0) return true;
            return false;
        }
        
        /// <summary>
        /// Comparison for List.Sort: a standard log sorts before a non-standard one whatever the
        /// names, e.g. System before a custom log named Alpha; otherwise display names, then log
        /// names, decide.
        /// </summary>
        public static int Compare(EventLogMember inX, EventLogMember inY)
        {
            if (inX.IsStandard)
            {
                if (!inY.IsStandard)
                {
                    return -1;
                }
            }
            else
            {
                if (inY.IsStandard)
                {
                    return 1;
                }
            }

            // Culture-sensitive comparison, unlike the case-insensitive name matching used
            // elsewhere in this class.
            int aCompareResult = string.Compare(inX.LogDisplayName, inY.LogDisplayName);
            if (aCompareResult != 0) return aCompareResult;
            return string.Compare(inX.LogName, inY.LogName);
        }

        /// <summary>
        /// The display name falls back to the log name.
        /// </summary>
        public EventLogMember(string inLogName) : this(inLogName, inLogName)
        {
        }
        
        public EventLogMember(string inLogName, string inLogDisplayName)
        {
            LogName = inLogName;
            LogDisplayName = inLogDisplayName;
            // Fixed at construction; it drives the first step of Compare.
            IsStandard = CheckStandardEventLog(LogName);
        }
        
        public string LogName { get; private set; }
        public string LogDisplayName { get; private set; }
        public bool IsStandard { get; private set; }
    }
}
