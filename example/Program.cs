/*
 * Parses a command word and its arguments, then calls the library for it: writing one entry,
 * registering event sources, listing logs, reading a log, or decoding an encoded entry. doRun
 * dispatches on the first argument, and doGetArgument and doGetInteger check each further argument
 * by position. Each argument fault throws EXEArgumentsErrorException with the usage text appended.
 * Main prints a UserException's message to standard error and returns 1, and returns 0 when the
 * command finishes.
 */
using System;

namespace lorrevia.com.Bridge.Common.Example {
    /// <summary>
    /// Runs each feature of the library from the command line.
    /// </summary>
    public class Program {
        /// <summary>
        /// Appended to every argument error message so the user sees all commands; square brackets
        /// mark optional arguments.
        /// </summary>
        private static readonly string s_Usage = "Usage: mono EventLogExample.exe write <source> <Information|Warning|Error> <code> <message>"
            + " | register <source> [<log>] | register-resources | list [classic] | read <log> [<count>] | decode <encoded>";

        /// <summary>
        /// A caller's own resource class: its assembly's name is registered as an event source.
        /// </summary>
        public class ExampleResource : ResourceBase {
        }

        /// <summary>
        /// Exceptions other than UserException are not caught here and leave Main.
        /// </summary>
        public static int Main(string[] inArgs) {
            try {
                doRun(inArgs);
                return 0;
            } catch (UserException e) {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static void doRun(string[] inArgs) {
            string aCommand = doGetArgument(inArgs, 0, "command");
            switch (aCommand) {
                case "write":
                    // C# evaluates these arguments left to right, so the first missing or
                    // non-integer argument is the one reported, and nothing is written until all
                    // four are parsed.
                    doWrite(doGetArgument(inArgs, 1, "source"), doGetArgument(inArgs, 2, "entry type"), doGetInteger(inArgs, 3, "code"), doGetArgument(inArgs, 4, "message"));
                    return;
                case "register":
                    // A third argument selects the overload that takes a log name; without one
                    // only the source is passed.
                    if (inArgs.Length > 2) {
                        EventLogWriter.CreateEventSource(inArgs[1], inArgs[2]);
                    } else {
                        EventLogWriter.CreateEventSource(doGetArgument(inArgs, 1, "source"));
                    }
                    return;
                case "register-resources":
                    EventLogWriter.CreateEventSource(typeof(ExampleResource));
                    return;
                case "list":
                    // With no second argument, or any word other than classic, the newer list is
                    // used.
                    bool aClassic = inArgs.Length > 1 && inArgs[1] == "classic";
                    foreach (EventLogMember aEventLogMember in aClassic ? EventLogMember.EventLogMembers_OldAPI : EventLogMember.EventLogMembers) {
                        Console.WriteLine(aEventLogMember.LogName + "\t" + aEventLogMember.LogDisplayName + "\t" + (aEventLogMember.IsStandard ? "standard" : "other"));
                    }
                    return;
                case "read":
                    // With no count, int.MaxValue lets doRead stop only when the reader runs out
                    // of events.
                    doRead(doGetArgument(inArgs, 1, "log"), inArgs.Length > 2 ? doGetInteger(inArgs, 2, "count") : int.MaxValue);
                    return;
                case "decode":
                    Console.WriteLine(doFormat(new EventLogData(doGetArgument(inArgs, 1, "encoded"))));
                    return;
                default:
                    throw new EXEArgumentsErrorException("Unknown command: " + aCommand + Environment.NewLine + s_Usage);
            }
        }

        private static void doWrite(string inSource, string inEntryType, int inCode, string inMessage) {
            // The type is checked before the writer is created, so a bad type opens no writer.
            if (inEntryType != "Information" && inEntryType != "Warning" && inEntryType != "Error") {
                throw new EXEArgumentsErrorException("Unknown entry type: " + inEntryType + Environment.NewLine + s_Usage);
            }
            using (var aEventLogWriter = new EventLogWriter(inSource)) {
                if (inEntryType == "Information") {
                    aEventLogWriter.WriteInformationMessage(inCode, inMessage);
                } else if (inEntryType == "Warning") {
                    aEventLogWriter.WriteWarningMessage(inCode, inMessage);
                } else {
                    aEventLogWriter.WriteErrorMessage(inCode, inMessage);
                }
            }
        }

        private static void doRead(string inLogName, int inCount) {
            // An unknown log is reported as an argument error before any reader is opened.
            if (!EventLogMember.FindLogNameInEventLogMembers(inLogName)) {
                throw new EXEArgumentsErrorException("Unknown log: " + inLogName + Environment.NewLine + s_Usage);
            }
            using (var aEventLogReader = new EventLogReader(inLogName)) {
                EventLogData aEventLogData;
                // The count is tested before ReadEvent, so no event past the limit is fetched; a
                // count of zero or less prints nothing.
                for (int aIndex = 0; aIndex < inCount && (aEventLogData = aEventLogReader.ReadEvent()) != null; aIndex++) {
                    // EncodeString is appended so a printed line can be passed back to the decode
                    // command.
                    Console.WriteLine(doFormat(aEventLogData) + "\t" + aEventLogData.EncodeString);
                }
            }
        }

        private static string doFormat(EventLogData inEventLogData) {
            // The fields are tab-separated: the time as 17 digits, then type, source, code,
            // message and machine.
            return string.Join("\t", inEventLogData.OccurredTime.SaveDateTimeWithMillisec, inEventLogData.EntryType, inEventLogData.Source,
                inEventLogData.MessageCD, inEventLogData.Message, inEventLogData.MachineName);
        }

        private static string doGetArgument(string[] inArgs, int inIndex, string inName) {
            // Every positional read goes through here, so a missing value always names the
            // argument it stands for.
            if (inArgs.Length <= inIndex) throw new EXEArgumentsErrorException("Missing " + inName + "." + Environment.NewLine + s_Usage);
            return inArgs[inIndex];
        }

        private static int doGetInteger(string[] inArgs, int inIndex, string inName) {
            int aValue;
            if (!int.TryParse(doGetArgument(inArgs, inIndex, inName), out aValue)) {
                // Indexing inArgs is in range here because doGetArgument has already checked the
                // length.
                throw new EXEArgumentsErrorException("The " + inName + " is no integer: " + inArgs[inIndex] + Environment.NewLine + s_Usage);
            }
            return aValue;
        }
    }
}
