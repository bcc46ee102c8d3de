/*
 * Exercises writing, reading, listing, source registration, the EventLogData conversions and the
 * example's command line against Mono's local event log store. The static constructor points
 * MONO_EVENTLOG_TYPE at a new temporary folder. Parallel runs are disabled because every test
 * shares that store and the process environment. Each test uses its own log and source names, and
 * the listing test filters to its own logs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using lorrevia.com.Bridge.Common.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lorrevia.com.Bridge.Common.Tests {
    /// <summary>
    /// Every test runs against Mono's local event log store in a fresh temporary folder, set before
    /// the first event log call of the process.
    /// </summary>
    public class EventLogTests {
        /// <summary>
        /// Both resource classes are in the test assembly but derive from ExampleResource in the
        /// example assembly, so GetEventSources on LeafResource yields two distinct names.
        /// </summary>
        private class DerivedResource : Program.ExampleResource {
        }

        private class LeafResource : DerivedResource {
        }

        /// <summary>
        /// The GUID-named folder keeps entries from earlier runs out. Setting the variable in the
        /// static constructor puts it ahead of every event log call the tests make.
        /// </summary>
        static EventLogTests() {
            string aStore = Path.Combine(Path.GetTempPath(), "eventlog-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + aStore);
        }

        private static List<EventLogData> doReadAll(string inLogName) {
            var aEventLogDatas = new List<EventLogData>();
            using (var aEventLogReader = new EventLogReader(inLogName)) {
                EventLogData aEventLogData;
                while ((aEventLogData = aEventLogReader.ReadEvent()) != null) aEventLogDatas.Add(aEventLogData);
                // A further read after the first null must still give null, so the reader does not
                // start over.
                Assert.Null(aEventLogReader.ReadEvent());
            }
            return aEventLogDatas;
        }

        private static string doWriteAuditLog(string inLogName) {
            string aSource = inLogName + "Source";
            EventLogWriter.CreateEventSource(aSource, inLogName);
            foreach (EventLogEntryType aEntryType in new[] { EventLogEntryType.Information, EventLogEntryType.Warning, EventLogEntryType.Error, EventLogEntryType.SuccessAudit, EventLogEntryType.FailureAudit }) {
                // Instance id 0x40000401 is expected back as MessageCD 1025, which is its low 16
                // bits, 0x0401.
                EventLog.WriteEntry(aSource, aEntryType.ToString(), aEntryType, 0x40000401);
            }
            return aSource;
        }

        [Fact]
        public void ListsStandardLogsFirstThenOthersByDisplayName() {
            // The standard logs Application, Setup and System come first, then the others by name
            // ignoring case, so alpha precedes Zeta.
            string[] aExpected = { "Application", "Setup", "System", "alpha", "Zeta" };
            foreach (string aLogName in aExpected) EventLogWriter.CreateEventSource(aLogName + "ListSource", aLogName);

            foreach (EventLogMember[] aEventLogMembers in new[] { EventLogMember.EventLogMembers, EventLogMember.EventLogMembers_OldAPI }) {
                // Where keeps only this test's logs, since other tests add their own logs to the
                // shared store.
                Assert.Equal(aExpected, aEventLogMembers.Select(m => m.LogName).Where(n => aExpected.Contains(n)));
            }
            // The lookup ignores case: zeta finds Zeta.
            Assert.True(EventLogMember.FindLogNameInEventLogMembers("zeta"));
            Assert.False(EventLogMember.FindLogNameInEventLogMembers("Nowhere"));
        }

        [Fact]
        public void ReadsNewestFirstThenNull() {
            using (var aEventLogWriter = new EventLogWriter("ReadSource", "ReadLog")) {
                foreach (string aMessage in new[] { "first", "second", "third" }) aEventLogWriter.WriteInformationMessage(1, aMessage);
            }
            // Entries written first, second, third come back newest first.
            Assert.Equal(new[] { "third", "second", "first" }, doReadAll("ReadLog").Select(d => d.Message));
        }

        [Fact]
        public void BuildsFromEventLogEntry() {
            string aSource = doWriteAuditLog("EntryLog");
            var aEntries = new EventLog("EntryLog").Entries.Cast<EventLogEntry>().ToArray();
            var aEventLogDatas = aEntries.Select(e => new EventLogData("EntryLog", e)).ToArray();

            Assert.Equal(new[] { EventLogData.EntryTypeCode.Information, EventLogData.EntryTypeCode.Warning, EventLogData.EntryTypeCode.Error,
                EventLogData.EntryTypeCode.SuccessAudit, EventLogData.EntryTypeCode.FailureAudit }, aEventLogDatas.Select(d => d.EntryType).ToArray());
            Assert.All(aEventLogDatas, d => Assert.Equal(1025, d.MessageCD));
            Assert.Equal(aSource, aEventLogDatas[0].Source);
            // OccurredTime is the entry's TimeGenerated converted to UTC.
            Assert.Equal(aEntries[0].TimeGenerated.ToUniversalTime().ToString("yyyyMMddHHmmssfff"), aEventLogDatas[0].OccurredTime.SaveDateTimeWithMillisec);
        }

        [Fact]
        public void BuildsFromEventRecordByLevelOrAuditKeyword() {
            doWriteAuditLog("RecordLog");
            // Security gets the same five entries so audit keywords can be compared with an
            // ordinary log.
            doWriteAuditLog("Security");
            EventLogData[] aRecordLogDatas = doReadRecords("RecordLog");

            // In RecordLog both audit entries come out as LogAlways and the others by level. In
            // Security the audits map to their audit types and the other three map to Unknown.
            Assert.Equal(new[] { EventLogData.EntryTypeCode.LogAlways, EventLogData.EntryTypeCode.LogAlways, EventLogData.EntryTypeCode.Error,
                EventLogData.EntryTypeCode.Warning, EventLogData.EntryTypeCode.Information }, aRecordLogDatas.Select(d => d.EntryType).ToArray());
            Assert.Equal(new[] { EventLogData.EntryTypeCode.FailureAudit, EventLogData.EntryTypeCode.SuccessAudit, EventLogData.EntryTypeCode.Unknown,
                EventLogData.EntryTypeCode.Unknown, EventLogData.EntryTypeCode.Unknown }, doReadRecords("Security").Select(d => d.EntryType).ToArray());
            Assert.Equal(1025, aRecordLogDatas[0].MessageCD);
        }

        private static EventLogData[] doReadRecords(string inLogName) {
            var aEventLogDatas = new List<EventLogData>();
            var aEventLogQuery = new System.Diagnostics.Eventing.Reader.EventLogQuery(inLogName, System.Diagnostics.Eventing.Reader.PathType.LogName, "*");
            // ReverseDirection makes the stub reader index from the last entry, so records arrive
            // newest first.
            aEventLogQuery.ReverseDirection = true;
            using (var aEventLogReader = new System.Diagnostics.Eventing.Reader.EventLogReader(aEventLogQuery)) {
                System.Diagnostics.Eventing.Reader.EventRecord aEventRecord;
                while ((aEventRecord = aEventLogReader.ReadEvent()) != null) aEventLogDatas.Add(new EventLogData(aEventRecord));
            }
            return aEventLogDatas.ToArray();
        }

        [Fact]
        public void EncodeStringRoundTripsEveryField() {
            using (var aEventLogWriter = new EventLogWriter("EncodeSource", "EncodeLog")) {
                // The comma checks that the message survives EncodeString's separator, since each
                // field is Base64-encoded before joining.
                aEventLogWriter.WriteWarningMessage(77, "encoded, with a comma");
            }
            EventLogData aOriginal = doReadAll("EncodeLog")[0];
            var aDecoded = new EventLogData(aOriginal.EncodeString);

            Assert.Equal(new object[] { "EncodeLog", aOriginal.OccurredTime.SaveDateTimeWithMillisec, EventLogData.EntryTypeCode.Warning, "EncodeSource", 77L, "encoded, with a comma", Environment.MachineName },
                new object[] { aDecoded.LogName, aDecoded.OccurredTime.SaveDateTimeWithMillisec, aDecoded.EntryType, aDecoded.Source, aDecoded.MessageCD, aDecoded.Message, aDecoded.MachineName });
        }

        [Fact]
        public void DecodesOlderSixSlotStringAndRefusesBadType() {
            var aBSTRX = new BSTRX(6);
            // This string has six slots and no machine-name slot. The type slot holds 20, which
            // decodes to Warning, and Base64Extension saves the null message as empty.
            string[] aSlots = { "OldLog", "20260102030405006", "20", "OldSource", "5", null };
            for (int aIndex = 0; aIndex < aSlots.Length; aIndex++) aBSTRX[aIndex] = aSlots[aIndex];
            var aEventLogData = new EventLogData(aBSTRX.Base64Extension);

            Assert.Equal("20260102030405006", aEventLogData.OccurredTime.SaveDateTimeWithMillisec);
            Assert.Equal(EventLogData.EntryTypeCode.Warning, aEventLogData.EntryType);
            Assert.Equal(string.Empty, aEventLogData.Message);
            Assert.Equal(string.Empty, aEventLogData.MachineName);

            // A type name instead of a number in that slot throws FormatException.
            aBSTRX[2] = "Warning";
            Assert.Throws<FormatException>(() => new EventLogData(aBSTRX.Base64Extension));
        }

        [Fact]
        public void WritesEachTypeAndCutsOverlongMessages() {
            var aEventLogWriter = new EventLogWriter("WriteSource", "WriteLog");
            aEventLogWriter.WriteInformationMessage(1, "info");
            aEventLogWriter.WriteWarningMessage(2, "warn");
            // 30001 characters exceed the limit, so the stored message keeps the first 30000, then
            // three newlines and a marker line.
            aEventLogWriter.WriteErrorMessage(3, new string('x', 30001));
            // Dispose is called directly so the test can check that it clears EventLog.
            aEventLogWriter.Dispose();
            Assert.Null(aEventLogWriter.EventLog);

            var aEventLogDatas = doReadAll("WriteLog");
            Assert.Equal(new[] { EventLogData.EntryTypeCode.Error, EventLogData.EntryTypeCode.Warning, EventLogData.EntryTypeCode.Information }, aEventLogDatas.Select(d => d.EntryType).ToArray());
            Assert.Equal(new long[] { 3, 2, 1 }, aEventLogDatas.Select(d => d.MessageCD));
            Assert.All(aEventLogDatas, d => Assert.Equal("WriteSource", d.Source));
            Assert.Equal("info", aEventLogDatas[2].Message);
            string aNewLines = Environment.NewLine + Environment.NewLine + Environment.NewLine;
            Assert.Equal(new string('x', 30000) + aNewLines + "*** EvnetLog Maximum Message Over ***", aEventLogDatas[0].Message);
        }

        [Fact]
        public void RegistersSourcesAndReportsFailure() {
            // The one-argument overload also registers the shared AppBridge source.
            EventLogWriter.CreateEventSource("RegisterSource");
            Assert.True(EventLog.SourceExists("AppBridge") && EventLog.SourceExists("RegisterSource"));

            // The test assembly's own name comes first, then the example assembly's.
            Assert.Equal(new[] { "tests", "EventLogExample" }, ResourceBase.GetEventSources(typeof(LeafResource)));
            EventLogWriter.CreateEventSource(typeof(LeafResource));
            Assert.True(EventLog.SourceExists("tests") && EventLog.SourceExists("EventLogExample"));

            // A 300-character log name makes registration fail, and the UserException message
            // begins with CreateEventError:, the source and a slash.
            var aUserException = Assert.Throws<UserException>(() => EventLogWriter.CreateEventSource("LongLogSource", new string('L', 300)));
            Assert.StartsWith("CreateEventError:LongLogSource/", aUserException.Message);
        }

        [Fact]
        public void ExampleReportsBadCommandLine() {
            Assert.Equal(1, Program.Main(new string[0]));
            // The code x fails to parse as an integer before doWrite runs, so BadSource is never
            // registered.
            Assert.Equal(1, Program.Main(new[] { "write", "BadSource", "Error", "x", "message" }));
            Assert.False(EventLog.SourceExists("BadSource"));
        }
    }
}
