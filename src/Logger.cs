using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ET9300Utilities
{
    /// <summary>
    /// Writes messages to a log file, filtered by module, and raises events for new messages and
    /// status updates.
    /// </summary>
    public class Logger : IDisposable
    {

        #region Fields

        public delegate void NewMessageHandler(LogMessage msg);
        public event NewMessageHandler NewMessage;
        public event NewMessageHandler StatusUpdated;
        private string _LogFile = String.Empty;
        private StreamWriter _LogStream;
        private static Logger _Instance;
        private SscModule _ModuleFilter;
        private bool _IgnoreLogFilterInCaseOfErros = true;
        private bool _LogFullStackInfo;
        private bool _LogEnhancedExceptionInfo;
        /// <summary>
        /// Read only when File opens a writer, so a change affects the next opened file only.
        /// </summary>
        private bool _AppendLogFile = true;
        #endregion

        #region Properties
        /// <summary>
        /// The instance is created lazily on first access. The public default constructor still
        /// allows other instances.
        /// </summary>
        public static Logger Instance
        {
            get
            {
                // If the instance is null then create one
                if (_Instance == null)
                    _Instance = new Logger();
                return _Instance;
            }
        }

        public SscModule ModuleFilter
        {
            get { return _ModuleFilter; }
            set { _ModuleFilter = value; }
        }

        public bool IgnoreLogFilterInCaseOfErros
        {
            get { return _IgnoreLogFilterInCaseOfErros; }
            set { _IgnoreLogFilterInCaseOfErros = value; }
        }

        public bool LogFullStackInfo
        {
            get { return _LogFullStackInfo; }
            set { _LogFullStackInfo = value; }
        }

        public bool LogEnhancedExceptionInfo
        {
            get { return _LogEnhancedExceptionInfo; }
            set { _LogEnhancedExceptionInfo = value; }
        }

        public bool AppendLogFile
        {
            get { return _AppendLogFile; }
            set { _AppendLogFile = value; }
        }

        public String File
        {
            get { return _LogFile; }
            set
            {
                // Assigning the current path does nothing, so an open writer is not reopened or
                // truncated. A different path closes the old writer before the new one opens.
                if (_LogFile != value)
                {
                    if (_LogStream != null)
                        _LogStream.Close();
                    _LogStream = null;

                    _LogFile = value;

                    // An empty or null path opens no new writer.
                    if (!string.IsNullOrEmpty(_LogFile))
                        _LogStream = new StreamWriter(_LogFile, _AppendLogFile) { AutoFlush = true };
                }
            }
        }
        #endregion

        #region Methods
        public void Dispose()
        {
            CloseLogFile();
        }

        /// <summary>
        /// Get the actually used LogFile content.
        /// </summary>
        public string[] GetLogFileContent()
        {
            if (!System.IO.File.Exists(_LogFile))
                return null;

            // FileShare.ReadWrite is needed because this object's own writer may still hold the
            // file open for writing. Returns null when no file exists, including when no path is
            // set.
            using (FileStream fileStream = new FileStream(_LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader reader = new StreamReader(fileStream, Encoding.Default))
                {
                    List<string> logLines = new List<string>();
                    while (!reader.EndOfStream)
                        logLines.Add(reader.ReadLine());
                    reader.Close();
                    fileStream.Close();
                    return logLines.ToArray();
                }
            }
        }

        public void CloseLogFile()
        {
            if (_LogStream != null)
            {
                _LogStream.Close();
                _LogStream.Dispose();
                _LogStream = null;
                // The path is reset along with the writer. The next error then opens a temp file,
                // and assigning the old path again counts as a change and reopens it.
                _LogFile = string.Empty;
            }
        }


        /// <summary>
        /// Writes a log message to the logger file if the module filter allows writing.
        /// </summary>
        private void WriteToLogFile(LogMessage msg)
        {
            // An error with no open log file must still be recorded, so a temp file is opened. An
            // older SSCToolLog.log is deleted first so the new log starts empty.
            if (msg.Type == LogLevel.Error && _LogStream == null) // Okay, here is something completely wrong. Let's open a new temp file.
            {
                string logFile = Path.GetTempPath() + "SSCToolLog" + ".log";

                int i = 1;
                while (System.IO.File.Exists(logFile))
                {
                    try
                    {
                        System.IO.File.Delete(logFile);
                    }
                    catch
                    {
                        // If the delete fails, for instance because the file is locked, numbered
                        // names are tried instead. Example: with SSCToolLog.log locked and
                        // SSCToolLog1.log absent, the loop ends on SSCToolLog1.log.
                        logFile = string.Format("{0}{1}{2}.log", Path.GetTempPath(), "SSCToolLog", i++);
                        continue;
                    }
                }

                // Going through the File setter opens the writer with AutoFlush and the current
                // AppendLogFile mode.
                File = logFile;
            }

            if (_LogStream != null)
            {
                _LogStream.WriteLine(msg.ToString());
                _LogStream.Flush();
            }
        }

        /// <summary>
        /// Forwards a <see cref="LogMessage"/> to the <see cref="StatusUpdated"/> event.<br/>
        /// This event is used to update the actual Tool state e.g. in a GUI after executing a given task.
        /// </summary>
        public void UpdateStatus(string message)
        {
            // A stack trace with file and line info is captured only when LogFullStackInfo is set.
            UpdateStatus(SscModule.Notdefined, LogLevel.Info, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Forwards a <see cref="LogMessage"/> to the <see cref="StatusUpdated"/> event.<br/>
        /// This event is used to update the actual Tool state e.g. in a GUI after executing a given task.
        /// </summary>
        public void UpdateStatus(SscModule module, string message)
        {
            UpdateStatus(module, LogLevel.Info, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Forwards a <see cref="LogMessage"/> to the <see cref="StatusUpdated"/> event.<br/>
        /// This event is used to update the actual Tool state e.g. in a GUI after executing a given task.
        /// </summary>
        public void UpdateStatus(LogLevel level, string message)
        {
            UpdateStatus(SscModule.Notdefined, level, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Forwards a <see cref="LogMessage"/> to the <see cref="StatusUpdated"/> event.<br/>
        /// This event is used to update the actual Tool state e.g. in a GUI after executing a given task.
        /// </summary>
        public void UpdateStatus(SscModule module, LogLevel level, string message)
        {
            UpdateStatus(module, level, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Forwards a <see cref="LogMessage"/> to the <see cref="StatusUpdated"/> event.<br/>
        /// This event is used to update the actual Tool state e.g. in a GUI after executing a given task.
        /// </summary>
        private void UpdateStatus(SscModule module, LogLevel level, string message, StackTrace trace)
        {
            // The message that shall be logged.
            LogMessage logMessage = new LogMessage(DateTime.Now, level, message, trace, module);
            // StatusUpdated fires before the filter, so subscribers see every status even when the
            // file skips it.
            StatusUpdated?.Invoke(logMessage);

            // A not empty module value states that the message is from within a module. For ALl othe modules no filter shall be used for logging.
            if (!(level == LogLevel.Error && IgnoreLogFilterInCaseOfErros)) // Ignores the exceptions log filter in case of Errors and InnerExceptions.
            {
                if (module != SscModule.Notdefined && this.ModuleFilter != SscModule.Notdefined)
                    if (!ModuleFilter.HasFlag(module))
                        return;
            }

            WriteToLogFile(logMessage);
        }

        /// <summary>
        /// Writes a <see cref="LogMessage"/> to the Logger.
        /// </summary>
        public void AppendToLogger(LogMessage msg)
        {
            // Null messages are ignored.
            if (msg == null)
                return;

            if (!(msg.Type == LogLevel.Error && IgnoreLogFilterInCaseOfErros)) // Ignores the exceptions log filter in case of Errors and InnerExceptions.
            {
                if (msg.Module != SscModule.Notdefined && this.ModuleFilter != SscModule.Notdefined)
                    if (!ModuleFilter.HasFlag(msg.Module))
                        return;
            }

            // NewMessage fires only after the filter passes, unlike StatusUpdated, which fires for
            // every status.
            NewMessage?.Invoke(msg);
            WriteToLogFile(msg);
        }

        /// <summary>
        /// Creates a <see cref="LogMessage"/> out of the given parameters and writes to the logger.
        /// </summary>
        /// <param name="module">The module that calls the method.</param>
        private void AppendToLogger(SscModule module, LogLevel level, String message, StackTrace trace)
        {
            AppendToLogger(new LogMessage(DateTime.Now, level, message, trace, module));
        }

        /// <summary>
        /// Appends a formatted and splitted StringBuilder text to the logger.
        /// </summary>
        public void AppendToLogger(LogLevel level, StringBuilder sbmessage)
        {
            // Each non-empty line becomes its own message with module Notdefined. Example: "a",
            // blank line, "b" gives two entries, "a" and "b".
            string[] messages = sbmessage.ToString().Split( new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries );
            for (int line = 0; line < messages.Length; line++)
            {
                AppendToLogger(SscModule.Notdefined, level, messages[line], LogFullStackInfo ? new StackTrace(true) : null);
            }
        }

        /// <summary>
        /// Appends formatted text to the logger with a level.
        /// </summary>
        public void AppendToLogger(LogLevel level, String message)
        {
            AppendToLogger(SscModule.Notdefined, level, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with a level.
        /// </summary>
        public void AppendToLogger(SscModule module, LogLevel level, String message)
        {
            AppendToLogger(module, level, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with LogLevel <see cref="LogLevel.Info"/>.
        /// </summary>
        public void AppendToLogger(String message)
        {
            AppendToLogger(SscModule.Notdefined, LogLevel.Info, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with LogLevel <see cref="LogLevel.Info"/>.
        /// </summary>
        public void AppendToLogger(SscModule module, String message)
        {
            AppendToLogger(module, LogLevel.Info, message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with LogLevel <see cref="LogLevel.Error"/>.<br/>
        /// Logf-Messages of this type without a specific module are appended with <see cref="SscModule.Notdefined"/>.
        /// </summary>
        public void AppendToLogger(Exception ex)
        {
            if (ex == null)
                return;
            // LogEnhancedExceptionInfo chooses between ExceptionHandler.GetExceptionText and the
            // bare exception message.
            AppendToLogger(SscModule.Notdefined, LogLevel.Error, LogEnhancedExceptionInfo ? ExceptionHandler.GetExceptionText(ex) : ex.Message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with LogLevel <see cref="LogLevel.Error"/>.<br/>
        /// Logf-Messages of this type without a specific module are appended with <see cref="SscModule.Notdefined"/>.
        /// </summary>
        /// <param name="infotext">Additional info text written sepearted by | to the log message.</param>
        /// <param name="ex">The exception thrown by the Tool.</param>
        public void AppendToLogger(String infotext, Exception ex)
        {
            if (ex == null)
                return;
            // An empty infotext falls back to the plain exception overload, so no message starts
            // with " | ".
            if (string.IsNullOrEmpty(infotext))
            {
                AppendToLogger(ex);
                return;
            }
            // Example: infotext "Load failed" and message "Timeout" give "Load failed | Timeout".
            AppendToLogger(SscModule.Notdefined, LogLevel.Error, string.Format("{0} | {1}", infotext, LogEnhancedExceptionInfo ? ExceptionHandler.GetExceptionText(ex) : ex.Message), LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with LogLevel <see cref="LogLevel.Error"/>.
        /// </summary>
        public void AppendToLogger(SscModule module, Exception ex)
        {
            if (ex == null)
                return;
            AppendToLogger(module, LogLevel.Error, LogEnhancedExceptionInfo ? ExceptionHandler.GetExceptionText(ex) : ex.Message, LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with a level.
        /// </summary>
        public void AppendToLogger(LogLevel level, String format, params object[] args)
        {
            // A placeholder index beyond args makes String.Format throw before anything is logged.
            AppendToLogger(SscModule.Notdefined, level, String.Format(format, args), LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with a level.
        /// </summary>
        public void AppendToLogger(SscModule module, LogLevel level, String format, params object[] args)
        {
            AppendToLogger(module, level, String.Format(format, args), LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with LogLevel <see cref="LogLevel.Info"/>.
        /// </summary>
        public void AppendToLogger(String format, params object[] args)
        {
            AppendToLogger(SscModule.Notdefined, LogLevel.Info, string.Format(format, args), LogFullStackInfo ? new StackTrace(true) : null);
        }

        /// <summary>
        /// Appends formatted text to the logger with LogLevel <see cref="LogLevel.Info"/>.
        /// </summary>
        public void AppendToLogger(SscModule module, String format, params object[] args)
        {
            AppendToLogger(module, LogLevel.Info, string.Format(format, args), LogFullStackInfo ? new StackTrace(true) : null);
        }

        #endregion
    } // End Logger
}
