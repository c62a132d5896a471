using System;
using System.IO;

namespace Symenex.Logging
{
    /// <summary>
    /// Appends messages to the log file; callers write only when logging is enabled.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The log file: SYMENEX_LOG_FILE when set, else Symenex.log in the temporary folder.
        /// </summary>
        public static string LogFile = Environment.GetEnvironmentVariable("SYMENEX_LOG_FILE") ?? Path.Combine(Path.GetTempPath(), "Symenex.log");

        private static readonly object Lock = new object();

        public static void Write(string message)
        {
            lock (Lock)
            {
                File.AppendAllText(LogFile, DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
            }
        }
    }
}
