using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace ET9300Utilities
{
    /// <summary>
    /// Handles a logmessage that is being entered in the log of the system
    /// </summary>
    public class LogMessage
    {
        /// <summary>
        /// The timestamp when this message was sent to the logger
        /// </summary>
        private DateTime _TimeStamp;
        /// <summary>
        /// The type of information supplied by this message
        /// </summary>
        private LogLevel _Type;
        /// <summary>
        /// The actual message to log
        /// </summary>
        private string _Message;
        /// <summary>
        /// The (optional) name of the method that sent the message to the logger
        /// </summary>
        private string _Methodname;
        /// <summary>
        /// The module for which this logmessage is stored
        /// </summary>
        private SscModule _Module;
        /// <summary>
        /// The level of stack processing for extra debug information
        /// </summary>
        private int _StackLevel;

        /// <summary>
        /// The timestamp when this message was sent to the logger
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return _TimeStamp;
            }
            set
            {
                _TimeStamp = value;
            }
        }

        /// <summary>
        /// The type of information supplied by this message
        /// </summary>
        public LogLevel Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// The actual message to log
        /// </summary>
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
            }
        }

        /// <summary>
        /// The (optional) name of the method that sent the message to the logger
        /// </summary>
        public string Methodname
        {
            get
            {
                return _Methodname;
            }
            set
            {
                _Methodname = value;
            }
        }

        /// <summary>
        /// The module for which this logmessage is stored
        /// </summary>
        public SscModule Module
        {
            get
            {
                return _Module;
            }
            set
            {
                _Module = value;
            }
        }

        /// <summary>
        /// The level of stack processing for extra debug information
        /// </summary>
        public int StackLevel
        {
            get
            {
                return _StackLevel;
            }
            set
            {
                _StackLevel = value;
            }
        }

        /// <summary>
        /// Constructor for an empty LogMessage
        /// </summary>
        public LogMessage() { }

        /// <summary>
        /// Constructor for the LogMessage class
        /// should only be called when a LogMessage object instance needs to be 
        /// instantiated and all properties are to be initialized
        /// </summary>
        /// <param name="ts">DateTime: The timestamp when this message was sent to the logger</param>
        /// <param name="lvl">LogLevel: The type of information supplied by this message</param>
        /// <param name="message">string: The actual message to log</param>
        /// <param name="trace">StackTrace: The stack trace of the logger to determine the realname of the caller</param>
        /// <param name="module">SscModule: The module for which this logmessage is to be stored</param>
        public LogMessage(DateTime ts, LogLevel lvl, string message, StackTrace trace, SscModule module)
        {
            // Starts empty so a missing trace, or a trace whose frames all belong to the logger,
            // leaves Methodname empty and ToString omits the caller part.
            string nameOfCaller = string.Empty;
            // Stays -1 without a trace, which ToString treats as "no indentation" because only
            // positive levels add tabs.
            int fcnt = -1;
            if (trace != null)
            {
                fcnt = trace.FrameCount;
                StackFrame sf = null;
                int i = 0;
                // Walks up from the innermost frame and skips every frame named AppendToLogger, so
                // the stored name is the first caller outside the logging entry point; the loop
                // also ends when GetFrame returns null past the last frame.
                do
                {
                    // Reset on each pass so a null frame does not keep the previous frame's name.
                    nameOfCaller = string.Empty;
                    sf = trace.GetFrame(i);
                    if (sf != null)
                    {
                        MethodBase method = sf.GetMethod();
                        nameOfCaller = (method != null ? method.Name : string.Empty);
                    }
                    i++;
                } while ((sf != null) && (nameOfCaller == "AppendToLogger"));
            }

            _TimeStamp = ts;
            _Type = lvl;
            _Message = message;
            _Methodname = nameOfCaller;
            // The stack level is the total frame count, not the depth of the caller's frame, so
            // deeper call chains produce more leading tabs.
            _StackLevel = fcnt;
            _Module = module;
        }

        /// <summary>
        /// Formats the logmessage so it can be put in a formatted logfile
        /// </summary>
        /// <returns>string: the fully formatted logline</returns>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            // One tab per stack frame, for example a frame count of 5 gives five leading tabs
            // before the text.
            if (StackLevel > 0)
            {
                ret.Append('\t', StackLevel);
            }
            if (!string.IsNullOrEmpty(Methodname))
            {
                ret.AppendFormat("'{0}' | ", Methodname);
            }
            // Always ends with "(Type) Message", for example "(Info) started" when no caller name
            // was found.
            ret.AppendFormat("({0}) {1}", Type, Message);
            return ret.ToString();
        }
    }
}
