/*
 * Writes timestamped, process-tagged log lines through System.Diagnostics.Trace, so they reach
 * every registered trace listener. The first Log built opens the configured file for appending,
 * attaches it as an auto-flushing listener, then stores the config's detailed-logging choice in a
 * static flag that keeps later instances from attaching it again. The level methods funnel into
 * WriteIntern, which formats the line with CreateMessage and, when detailed logging is on, adds an
 * indented line naming the caller's member, file and line captured by the caller-info attributes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Belrinor.Hub.Sdk.Common.Helpers
{
    public class Log
    {
        /// <summary>
        /// Null means file setup has not yet run; once set it holds the config's detailed-logging
        /// choice.
        /// </summary>
        static bool? _useDetailedLoggin = null;

        /// <summary>
        /// Zero means not yet read; CreateMessage fills it on first use and reuses it afterwards.
        /// </summary>
        static int _currentProcessId;

        static Log _instance;

        /// <summary>
        /// Created lazily on first access; the constructor is public too, but every instance shares
        /// the static state.
        /// </summary>
        public static Log Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Log();
                }
                return _instance;
            }
        }

        private void EnableLoggingToFile()
        {
            if (_useDetailedLoggin == null)
            {
                string logFilePath = ConfigSettings.Instance.LogFilePath;

                // Variables written as %NAME% in the configured path are expanded before folders
                // and files are created.
                logFilePath = Environment.ExpandEnvironmentVariables(logFilePath);

                var stream = this.GetLogFileStream(logFilePath);

                if (stream != null)
                {
                    var traceListener = new TextWriterTraceListener(stream);

                    System.Diagnostics.Trace.Listeners.Add(traceListener);

                    // Each line is pushed to the file as it is written, so entries survive an
                    // abrupt exit.
                    System.Diagnostics.Trace.AutoFlush = true;
                }

                // Being non-null from here on, this stops any later Log from adding a second file
                // listener.
                _useDetailedLoggin = ConfigSettings.Instance.UseDetailedLogging;
            }
        }

        public Log()
        {
            // File setup runs first so the banner below already reaches the file and knows whether
            // to add detail lines.
            EnableLoggingToFile();

            Trace("##############################################################################");
            Trace("##############################################################################");
            Trace("Start process: " + Globals.MainProcessPath);
            Trace("Commandline: " + Environment.CommandLine);
            Trace("WorkingDir: " + Directory.GetCurrentDirectory());
            Trace("Is64BitProcess: " + Environment.Is64BitProcess.ToString());
            Trace("Is64BitOperatingSystem: " + Environment.Is64BitOperatingSystem.ToString());
            Trace("Version of process(" + Process.GetCurrentProcess().ProcessName + "): " + Globals.MainProcessVersion 
                + " (from " + File.GetLastWriteTimeUtc(Globals.MainProcessPath).ToUniversalTime().ToString() +" UTC)");

            Trace("Version of module(" + Globals.CurrentModuleName + "): " + Globals.CurrentModuleVersion);
            Trace("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
        }

        /// <summary>
        /// Creates the folder and an empty file when missing, then appends; FileShare.ReadWrite
        /// lets other processes open the same file meanwhile.
        /// </summary>
        private FileStream GetLogFileStream(string logFilePath)
        {
            string directory = Path.GetDirectoryName(logFilePath);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            if (!File.Exists(logFilePath))
            {
                File.Create(logFilePath).Close();
            }

            return new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
        }

        public void Debug(
            string text,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {

        }

        public void Error(
            string text,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Error, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Fatal(
            string text,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Fatal, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Info(
            string text,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Info, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Trace(
            string text,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Trace, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Warn(
            string text,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Warn, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Writes "text # type # message" as one Error line, then one Error line per inner
        /// exception message from outer to innermost.
        /// </summary>
        public void Exception(
            Exception ex,
            string text = "",
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text + " # " + ex.GetType().ToString() + " # " + ex.Message, LogLVL.Error, memberName, sourceFilePath, sourceLineNumber);

            for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
            {
                WriteIntern(innerEx.Message, LogLVL.Error, memberName, sourceFilePath, sourceLineNumber);
            }
        }

        void WriteIntern(
            string text,
            LogLVL lvl,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            // This reaches every listener in Trace.Listeners, not only the file added during
            // setup.
            System.Diagnostics.Trace.WriteLine(CreateMessage(lvl, text));

            if (_useDetailedLoggin == true)
            {
                // Keeps only the part of the caller's build-time path after a fixed marker.
                sourceFilePath = sourceFilePath.Substring(sourceFilePath.IndexOf("MAGIXHUBsdk") + 11);
                string debugText = "Membername:" + memberName + " ## SourceFile:" + sourceFilePath + " ## Line:" + sourceLineNumber.ToString();
                // The indent sets the detail line apart; resetting to 0 keeps the next message
                // flush left.
                System.Diagnostics.Trace.IndentLevel = 8;
                System.Diagnostics.Trace.WriteLine(debugText);
                System.Diagnostics.Trace.IndentLevel = 0;
            }

        }

        string CreateMessage(LogLVL lvl, string text)
        {
            if (_currentProcessId == 0)
            {
                _currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
            }

            DateTime now = DateTime.Now;
            // Produces local time as month.day.year hours:minutes:seconds,milliseconds,
            // zero-padded, then "  #  pid  #  ". Trace lines add no label; a Warn line reads "…  #
            // pid  #  Warn ~~~ text".
            return string.Format("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00},{6:000}", now.Month, now.Day, now.Year,
                now.Hour, now.Minute, now.Second, now.Millisecond) + "  #  " +
                _currentProcessId.ToString() + "  #  " + (lvl == LogLVL.Trace ? string.Empty : lvl.ToString() + " ~~~ ") + text;
        }

        enum LogLVL
        {
            Trace,
            Info,
            Warn,
            Error,
            Fatal,
            Debug
        }
    }
}
