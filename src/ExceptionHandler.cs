using System;

namespace ET9300Utilities
{
    /// <summary>
    /// Helper methods to convert exceptions to string
    /// </summary>
    public class ExceptionHandler
    {
        /// <summary>
        /// Converts an exception to a message text
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <returns>Formatted message, if available, else the message is returned unchanged</returns>
        public static string GetExceptionText(Exception ex)
        {
           
            if (ex == null)
            {
                return string.Empty;
            }

            // A null reference exception includes its stack trace, since its message alone does
            // not say where it occurred.
            if (ex is NullReferenceException)
            {
                return string.Format("{0}({1})", ex.Message, ex.StackTrace);
            }
            else
            {
                return GetExceptionStack(ex);
            }
            
        }

        /// <summary>
        /// Converts an exception with its textified inner exceptions to one string
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <returns>Full exception stack in string format</returns>
        private static string GetExceptionStack(Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }

            if (ex.InnerException != null)
            {
                // Messages are chained outermost first, for example "outer <- inner <- root".
                return string.Format("{0} <- {1}", ex.Message, GetExceptionStack(ex.InnerException));
            }
            else
            {
                return ex.Message;
            }
        }
    }
}
