/*
 * Appends formatted log lines to one UTF-8 file under the user's local application data folder.
 * The constructor fills a dictionary of process and machine details, optionally starts a fresh
 * file, and then writes a starred header block built from those details. Each level method goes
 * through WriteFormattedLog, which adds the date, time, process id, level tag and the calling
 * method's name and line. WriteLine then opens the file, writes and closes it under a lock. The
 * order in the constructor matters: the header reads the dictionary, and every write uses the file
 * path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace CustomerPluginApp
{
    public class SimpleLogger
    {
        private const string FILE_EXT = ".log";
        private const string datetimeFormat = "dd/MM/yyyy";

        /// <summary>
        /// Filled once by InitGlobalparamsForLog; InitLogHeader prints the details only when all
        /// six keys are present.
        /// </summary>
        private Dictionary<string, string> GlobalDiagnosticsContext;
        private readonly object fileLock = new Object();
        readonly string log_file_path;

        /// <summary>
        /// A missing file forces append to false. When append is false, the first write truncates
        /// any existing file and starts it with a line naming the file path.
        /// </summary>
        public SimpleLogger(bool append=false)
        {
            InitGlobalparamsForLog ();
            log_file_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\EvdezaMeeting\\log\\cxpluginapp" + FILE_EXT;
            // Creates the log folder if needed, so the StreamWriter in WriteLine can open the
            // file.
            Directory.CreateDirectory(Path.GetDirectoryName(log_file_path));
            String buffer = log_file_path + " is created.";
            if (!File.Exists(log_file_path))
            {
                append = false;
            }
            
            if (!append)
            {
                WriteLine(DateTime.Now.ToString(datetimeFormat) + " " + buffer, false);
            }

            InitLogHeader();
        }

        void InitLogHeader()
        {
            // The header is always appended, so each new logger instance adds its own block to the
            // file.
            WriteLine("\n\n****************************************************************************************************************************", true);
            if (GlobalDiagnosticsContext.ContainsKey("Application") &&
                GlobalDiagnosticsContext.ContainsKey("Version") &&
                GlobalDiagnosticsContext.ContainsKey("ProcessFullpath") &&
                GlobalDiagnosticsContext.ContainsKey("BuildTimestamp") &&
                GlobalDiagnosticsContext.ContainsKey("OsName") &&
                GlobalDiagnosticsContext.ContainsKey("MachineName"))
            {
                string headerLog = String.Format(" Logging started from: [{0}] \n Product Name: Evdeza Assist \n Application: {1} \n Version: {2} \n Process path: {3} \n BuildTimestamp: {4} \n Os Details: {5} \n Machine Name: {6}",
                                       DateTime.Today.ToString(datetimeFormat),
                                       GlobalDiagnosticsContext["Application"],
                                       GlobalDiagnosticsContext["Version"], GlobalDiagnosticsContext["ProcessFullpath"],
                                       GlobalDiagnosticsContext["BuildTimestamp"],
                                       GlobalDiagnosticsContext["OsName"],
                                       GlobalDiagnosticsContext["MachineName"]);
                WriteLine(headerLog, true);
            }
            WriteLine("****************************************************************************************************************************\n", true);
        }


        void InitGlobalparamsForLog()
        {
            // A new dictionary is made on each call, because Add throws on a key that is already
            // present.
            GlobalDiagnosticsContext = new Dictionary<string, string>();
            GlobalDiagnosticsContext.Add("Application", Assembly.GetExecutingAssembly().GetName().Name);
            GlobalDiagnosticsContext.Add("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            GlobalDiagnosticsContext.Add("MachineName", Environment.MachineName);
            GlobalDiagnosticsContext.Add("ProcessFullpath", Process.GetCurrentProcess().MainModule.FileName);

            OperatingSystem os = Environment.OSVersion;
            string osname = String.Format("Version:{0} - Name:{1}", os.VersionString, App.GetOsName(os));
            GlobalDiagnosticsContext.Add("OsName", osname);
            
            // This is the creation time of the assembly file on disk, so copying the file changes
            // it.
            DateTime compile_time = new FileInfo(Assembly.GetExecutingAssembly().Location).CreationTime;
            GlobalDiagnosticsContext.Add("BuildTimestamp", compile_time.ToString());
        }

        [Flags]
        enum LogLevel
        {
            TRACE,
            INFO,
            DEBUG,
            WARNING,
            ERROR,
            FATAL
        }

        public void Debug(string text)
        {
            WriteFormattedLog(LogLevel.DEBUG, text);
        }

        public void Error(string text)
        {
            WriteFormattedLog(LogLevel.ERROR, text);
        }

        public void Fatal(string text)
        {
            WriteFormattedLog(LogLevel.FATAL, text);
        }

        public void Info(string text)
        {
            WriteFormattedLog(LogLevel.INFO, text);
        }

        public void Trace(string text)
        {
            WriteFormattedLog(LogLevel.TRACE, text);
        }

        public void Warning(string text)
        {
            WriteFormattedLog(LogLevel.WARNING, text);
        }

        void WriteLine(string text, bool append = true)
        {
            // Null or empty text is dropped without opening the file.
            if (string.IsNullOrEmpty(text))
                return;

            // The lock serializes writes from threads that use this instance. The writer is opened
            // and disposed for each line, so every line is in the file once the call returns.
            lock(fileLock)
            {
                using (StreamWriter w = new StreamWriter(log_file_path, append, Encoding.UTF8))
                {
                    w.WriteLine(text);
                }
            }
            
        }

        /// <summary>
        /// Frame 3 skips GetMethodName, WriteFormattedLog and the public level method, landing on
        /// the code that called Info, Error and so on. Reaching WriteFormattedLog by any other path
        /// would name the wrong method. The line number is 0 when no debug symbols are available.
        /// </summary>
        string GetMethodName()
        {
            StackFrame frame = new StackFrame(3, true);
            string lineNo = frame.GetFileLineNumber().ToString();
            var method = new StackTrace(3).GetFrame(0).GetMethod();
            string MethodName = method.Name;
            return string.Format("LineNo:{0} - {1}()   ", lineNo, MethodName);
        }

        void WriteFormattedLog(LogLevel level, string text)
        {
            string pretext = "";
            string date = DateTime.Now.ToString(datetimeFormat);
            // The time has four fraction digits after a colon, for example 14:07:09:1234.
            string time = DateTime.Now.ToString("HH:mm:ss:ffff");
            string methodName = GetMethodName();
            string Pid = Process.GetCurrentProcess().Id.ToString();
            // Each tag is padded to ten characters so the text lines up. A line looks like: date
            // time |pid| [INFO]    LineNo:42 - Load()   message.
            switch (level)
            {
                case LogLevel.TRACE:
                    pretext = date + " " + time + " |"+Pid+"| [TRACE]   " + methodName;
                    break;
                case LogLevel.INFO:
                    pretext = date + " " + time + " |"+Pid+"| [INFO]    " + methodName;
                    break;
                case LogLevel.DEBUG:
                    pretext = date + " " + time + " |"+Pid+"| [DEBUG]   " + methodName;
                    break;
                case LogLevel.WARNING:
                    pretext = date + " " + time + " |"+Pid+"| [WARNING] " + methodName;
                    break;
                case LogLevel.ERROR:
                    pretext = date + " " + time + " |"+Pid+"| [ERROR]   " + methodName;
                    break;
                case LogLevel.FATAL:
                    pretext = date + " " + time + " |" + Pid + "| [FATAL]   " + methodName;
                    break;
                // Reached only by a value outside the six named levels; this form leaves out the
                // process id and the tag.
                default:
                    pretext = date + " " + time + methodName;
                    break;
            }
            text = pretext + text;
            WriteLine(text);
        }
    }
}
