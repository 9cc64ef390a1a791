/*
 * Exercises the singleton Logger. The constructor subscribes to its message and status events, and
 * tests open a log file in a fresh folder where needed. Dispose unsubscribes, closes the file and
 * restores the filter and exception options, so the shared instance starts each test alike. The
 * Logger collection keeps these tests from using the instance in parallel with other classes.
 */
using ET9300Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace ET9300Utilities.Tests
{
    [Collection("Logger")]
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// Logger.Instance is shared by the whole test process, which is why every option changed
        /// here is set back in Dispose.
        /// </summary>
        private readonly Logger log = Logger.Instance;
        private readonly List<LogMessage> messages = new List<LogMessage>();
        private readonly List<LogMessage> statuses = new List<LogMessage>();

        public LoggerTests()
        {
            log.NewMessage += messages.Add;
            log.StatusUpdated += statuses.Add;
        }

        public void Dispose()
        {
            log.NewMessage -= messages.Add;
            log.StatusUpdated -= statuses.Add;
            log.CloseLogFile();
            log.ModuleFilter = SscModule.Notdefined;
            log.IgnoreLogFilterInCaseOfErros = true;
            log.LogFullStackInfo = false;
            log.LogEnhancedExceptionInfo = false;
        }

        private string OpenLog()
        {
            // Setting File opens the log at that path, and the path read back is the one later
            // read from disk.
            log.File = Path.Combine(Esi.NewFolder(), "test.log");
            return log.File;
        }

        [Fact]
        public void Messages_go_to_the_file_and_the_events()
        {
            string file = OpenLog();

            log.AppendToLogger("started");
            // Multi-line text is split into one log line per non-empty line, each with the level
            // prefix. 'a', a blank line and 'b' therefore give two Error lines.
            log.AppendToLogger(LogLevel.Error, new StringBuilder("a" + Environment.NewLine + Environment.NewLine + "b"));
            // A status goes to the file and to StatusUpdated but not to NewMessage. That is why
            // there are three messages for four file lines.
            log.UpdateStatus("busy");

            Assert.Equal(new[] { "(Info) started", "(Error) a", "(Error) b", "(Info) busy" }, log.GetLogFileContent());
            Assert.Equal(3, messages.Count);
            Assert.Equal("busy", Assert.Single(statuses).Message);
            log.CloseLogFile();
            // Closing empties File and makes GetLogFileContent return null, while the file on disk
            // keeps all four lines.
            Assert.Equal(string.Empty, log.File);
            Assert.Null(log.GetLogFileContent());
            Assert.Equal(4, File.ReadAllLines(file).Length);
        }

        [Fact]
        public void The_module_filter_skips_other_modules_but_errors()
        {
            OpenLog();
            // With the filter on EsiSii, Network messages and statuses are dropped but untagged
            // ones pass. Network errors pass only while IgnoreLogFilterInCaseOfErros is true.
            log.ModuleFilter = SscModule.EsiSii;

            log.AppendToLogger(SscModule.Network, "network");
            log.AppendToLogger(SscModule.EsiSii, "esi");
            log.AppendToLogger("any");
            log.AppendToLogger(SscModule.Network, new Exception("network error"));
            log.UpdateStatus(SscModule.Network, "network status");
            log.IgnoreLogFilterInCaseOfErros = false;
            log.AppendToLogger(SscModule.Network, LogLevel.Error, "filtered error");

            Assert.Equal(new[] { "(Info) esi", "(Info) any", "(Error) network error" }, log.GetLogFileContent());
            Assert.Single(statuses);
        }

        [Fact]
        public void An_error_without_a_log_file_opens_the_temp_log()
        {
            OpenLog();
            // Clearing File stops logging, so the Info message is lost. The Error then reopens
            // logging at SSCToolLog.log in the temp folder.
            log.File = string.Empty;
            log.AppendToLogger("not written");
            log.AppendToLogger(LogLevel.Error, "boom {0}", 1);

            Assert.Equal(Path.Combine(Path.GetTempPath(), "SSCToolLog.log"), log.File);
            Assert.Equal(new[] { "(Error) boom 1" }, log.GetLogFileContent());
        }

        [Fact]
        public void Disposing_another_logger_closes_its_own_file_only()
        {
            OpenLog();
            // A separately created Logger has its own file. Disposing it clears only that File and
            // leaves the singleton writing.
            Logger other = new Logger();
            other.File = Path.Combine(Esi.NewFolder(), "other.log");

            other.Dispose();
            log.AppendToLogger("still open");

            Assert.Equal(string.Empty, other.File);
            Assert.Equal(new[] { "(Info) still open" }, log.GetLogFileContent());
        }

        [Fact]
        public void Exceptions_are_logged_with_the_info_text_and_optionally_their_inner_ones()
        {
            OpenLog();
            Exception ex = new Exception("outer", new Exception("inner"));

            // The exception text follows the info text after ' | '. With LogEnhancedExceptionInfo,
            // inner messages are chained with ' <- ', and an empty info text drops the prefix.
            log.AppendToLogger("load", ex);
            log.LogEnhancedExceptionInfo = true;
            log.AppendToLogger("load", ex);
            log.AppendToLogger("", ex);

            Assert.Equal(new[] { "(Error) load | outer", "(Error) load | outer <- inner", "(Error) outer <- inner" }, log.GetLogFileContent());
        }

        [Fact]
        public void LogFullStackInfo_names_the_caller()
        {
            // With full stack info, the message records the calling method and is indented by one
            // tab per stack level. Without a method name, ToString is just the level and the text.
            log.LogFullStackInfo = true;

            log.AppendToLogger("traced");

            LogMessage msg = Assert.Single(messages);
            Assert.Equal(nameof(LogFullStackInfo_names_the_caller), msg.Methodname);
            Assert.EndsWith("'LogFullStackInfo_names_the_caller' | (Info) traced", msg.ToString());
            Assert.StartsWith(new string('\t', msg.StackLevel), msg.ToString());
            Assert.Equal("(Info) plain", new LogMessage(DateTime.Now, LogLevel.Info, "plain", null, SscModule.Notdefined).ToString());
        }

        [Fact]
        public void GetExceptionText_chains_messages_and_traces_null_references()
        {
            NullReferenceException nullref = null;
            try
            {
                string s = null;
                _ = s.Length;
            }
            catch (NullReferenceException e)
            {
                nullref = e;
            }

            // Messages are joined from outermost to innermost. A NullReferenceException gets its
            // stack trace appended in parentheses, and null gives an empty string.
            Assert.Equal("outer <- inner <- root", ExceptionHandler.GetExceptionText(new Exception("outer", new Exception("inner", new Exception("root")))));
            Assert.Equal(nullref.Message + "(" + nullref.StackTrace + ")", ExceptionHandler.GetExceptionText(nullref));
            Assert.Equal(string.Empty, ExceptionHandler.GetExceptionText(null));
        }
    }
}
