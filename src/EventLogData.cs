/*
 * Holds one event log record as seven values: log name, UTC time, entry type, source, message
 * code, message text and machine name. A record is built from a classic EventLogEntry, from an
 * EventRecord of the newer reader API, or from a string made by EncodeString, so it can travel as
 * text and be rebuilt field by field. APIType picks one of the two Windows APIs from the OS major
 * version. Each native path maps its own severity scheme onto the shared EntryTypeCode values.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Threading;

namespace lorrevia.com.Bridge.Common {
    public class EventLogData {
        // FormatDescription に失敗した場合に、スレッドの言語環境を米語に切り替えて再取得する為に使用する。
        private static System.Globalization.CultureInfo s_USCultureInfo = new System.Globalization.CultureInfo("en-us", false);
        //########################################################
        public enum APITypeCode {
            Type1 = 1,
            Type2 = 2
        }
        /// <summary>
        /// The numeric values are written into encoded strings and parsed back, so renumbering a
        /// member changes the meaning of strings already encoded.
        /// </summary>
        public enum EntryTypeCode : int {
            Unknown = 0,
            Information = 10,
            Warning = 20,
            Error = 30,
            SuccessAudit = 100,
            FailureAudit = 110,
            LogAlways = 200,
            Verbose = 210,
            Critical = 220
        }
        //########################################################

        private string m_LogName;
        private UTCDateTime m_OccurredTime;
        private EntryTypeCode m_EntryType;
        private string m_Source;
        /// <summary>
        /// For classic entries this is the low 16 bits of InstanceId; for an EventRecord it is the
        /// Id unchanged.
        /// </summary>
        private long m_MessageCD;
        private string m_Message;
        private string m_MachineName;

        /// <summary>
        /// EventLog 取得に使用する API のタイプ
        /// </summary>
        public static APITypeCode APIType {
            get {
                // A major version below 6 selects the classic API; 6 and above, for example 10,
                // give Type2.
                if (Environment.OSVersion.Version.Major < 6) {
                    return APITypeCode.Type1;
                }
                return APITypeCode.Type2;
            }
        }

        public string LogName {
            get { return m_LogName; }
        }

        public UTCDateTime OccurredTime {
            get { return m_OccurredTime; }
        }

        public EntryTypeCode EntryType {
            get { return m_EntryType; }
        }

        public string Source {
            get { return m_Source; }
        }

        public long MessageCD {
            get { return m_MessageCD; }
        }

        public string Message {
            get { return m_Message; }
        }

        public string MachineName {
            get { return m_MachineName; }
        }

        /// <summary>
        /// Rebuilds a record from EncodeString output; a malformed numeric item makes int.Parse or
        /// long.Parse throw.
        /// </summary>
        public EventLogData(string inEncodeString) {
            EncodeString = inEncodeString;
        }

        /// <summary>
        /// Writes the fields at fixed indices 0 to 6, the same order the setter reads them back,
        /// then renders the BSTRX in its Base64Extension form.
        /// </summary>
        public string EncodeString {
            get {
                var aBSTRX = new BSTRX(7);
                aBSTRX[0] = m_LogName;
                aBSTRX[1] = m_OccurredTime.SaveDateTimeWithMillisec;
                aBSTRX[2] = ((int)m_EntryType).ToString();
                aBSTRX[3] = m_Source;
                aBSTRX[4] = m_MessageCD.ToString();
                aBSTRX[5] = m_Message;
                aBSTRX[6] = m_MachineName;
                return aBSTRX.Base64Extension;
            }
            private set {
                var aBSTRX = new BSTRX(value, BSTRX.StringStyle.Base64Extension);
                m_LogName = aBSTRX[0];
                m_OccurredTime = new UTCDateTime(aBSTRX[1]);
                // An integer outside the enum still casts without error, giving an EntryTypeCode
                // with no named member.
                m_EntryType = (EntryTypeCode)int.Parse(aBSTRX[2]);
                m_Source = aBSTRX[3];
                m_MessageCD = long.Parse(aBSTRX[4]);
                m_Message = aBSTRX[5];

                // 旧形式（マシン名なし）
                if (aBSTRX.Items.Length < 7) {
                    m_MachineName = string.Empty;
                    return;
                }
                m_MachineName = aBSTRX[6];
            }
        }

        public EventLogData(string inLogName, EventLogEntry inEventLogEntry) {
            m_LogName = inLogName;
            m_OccurredTime = new UTCDateTime(inEventLogEntry.TimeGenerated, true);
            m_EntryType = GetEntryType(inEventLogEntry);
            m_Source = inEventLogEntry.Source;
            // InstanceId carries extra bits above the event ID; masking keeps the low 16, e.g.
            // 0x40000064 becomes 0x64, which is 100.
            m_MessageCD = inEventLogEntry.InstanceId & 0xFFFFL;
            m_Message = inEventLogEntry.Message;
            m_MachineName = inEventLogEntry.MachineName;
        }

        private EntryTypeCode GetEntryType(EventLogEntry inEventLogEntry) {
            if (inEventLogEntry.EntryType == EventLogEntryType.Information) return EntryTypeCode.Information;
            if (inEventLogEntry.EntryType == EventLogEntryType.Warning) return EntryTypeCode.Warning;
            if (inEventLogEntry.EntryType == EventLogEntryType.Error) return EntryTypeCode.Error;
            if (inEventLogEntry.EntryType == EventLogEntryType.SuccessAudit) return EntryTypeCode.SuccessAudit;
            if (inEventLogEntry.EntryType == EventLogEntryType.FailureAudit) return EntryTypeCode.FailureAudit;
            return EntryTypeCode.Unknown;
        }

        public EventLogData(EventRecord inEventRecord) {
            m_LogName = inEventRecord.LogName;
            // TimeCreated is nullable; a record without a time makes .Value throw, so construction
            // fails for it.
            m_OccurredTime = new UTCDateTime(inEventRecord.TimeCreated.Value, true);
            m_EntryType = GetEntryType(inEventRecord);
            m_Source = inEventRecord.ProviderName;
            m_MessageCD = inEventRecord.Id;
            m_Message = GetFormatDescription(inEventRecord);
            m_MachineName = inEventRecord.MachineName;
        }

        private EntryTypeCode GetEntryType(EventRecord inEventRecord) {
            // セキュリティログはキーワードで監査の成功／失敗を判定する。
            if (inEventRecord.LogName.ToLower() == "security") {
                if (!inEventRecord.Keywords.HasValue) return EntryTypeCode.Unknown;
                // The success bit is tested first, so a record carrying both audit keywords
                // reports SuccessAudit.
                if ((inEventRecord.Keywords.Value & 0x20000000000000L) != 0) return EntryTypeCode.SuccessAudit;
                if ((inEventRecord.Keywords.Value & 0x10000000000000L) != 0) return EntryTypeCode.FailureAudit;
                return EntryTypeCode.Unknown;
            }

            // Standard Windows levels, e.g. level 2 maps to Error and level 0 to LogAlways; any
            // other number, such as 16, gives Unknown.
            if (!inEventRecord.Level.HasValue) return EntryTypeCode.Unknown;
            switch (inEventRecord.Level.Value) {
                case 1:
                    return EntryTypeCode.Critical;
                case 2:
                    return EntryTypeCode.Error;
                case 3:
                    return EntryTypeCode.Warning;
                case 4:
                    return EntryTypeCode.Information;
                case 5:
                    return EntryTypeCode.Verbose;
                case 0:
                    return EntryTypeCode.LogAlways;
                default:
                    return EntryTypeCode.Unknown;
            }
        }

        /// <summary>
        /// Tries the thread's current culture first; if that yields null it switches to en-US for
        /// one more try, and returns an empty string when both fail, so Message is never null on
        /// this path.
        /// </summary>
        private string GetFormatDescription(EventRecord inEventRecord) {
            string aMessage = doGetFormatDescription(inEventRecord);
            if (aMessage != null) return aMessage;

            // 現在の言語環境で取得出来ない場合は、米語の言語環境で取得する。
            System.Globalization.CultureInfo aCurrentCulture = Thread.CurrentThread.CurrentCulture;
            try {
                aMessage = doGetFormatDescription(inEventRecord, s_USCultureInfo);
                if (aMessage != null) return aMessage;
                return string.Empty;
            } finally {
                // Runs on success and on exceptions alike; without it the calling thread would
                // keep en-US for all later formatting.
                Thread.CurrentThread.CurrentCulture = aCurrentCulture;
            }
        }

        /// <summary>
        /// Returns null on EventLogException and passes a null from FormatDescription through
        /// unchanged, so both count as failure to the caller; other exceptions propagate.
        /// </summary>
        private string doGetFormatDescription(EventRecord inEventRecord) {
            try {
                return inEventRecord.FormatDescription();
            } catch (EventLogException) {
                return null;
            }
        }

        private string doGetFormatDescription(EventRecord inEventRecord, System.Globalization.CultureInfo inCultureInfo) {
            Thread.CurrentThread.CurrentCulture = inCultureInfo;
            return doGetFormatDescription(inEventRecord);
        }
    }
}
