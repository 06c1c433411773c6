using System;
using System.IO;
using System.Windows.Forms;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;

namespace CommonClasses.DataClasses.ErrorLogHandler
{
    public class ErrorLog
    {
        public ErrorLog(string message, string stackTrace, ErrorType errorType)
        {
            Message = message;
            StackTrace = stackTrace;
            ErrorType = errorType;
        }

        public string Message { get; }

        public string StackTrace { get; }

        public ErrorType ErrorType { get; }
    }

    /// <summary>
    /// Appends error logs and the interface log of the host calls to two files in the program's
    /// temp folder, one tab-separated line an entry that starts with the time.
    /// </summary>
    public class ErrorLogHandler
    {
        private readonly object fileLock = new object();

        public static ErrorLogHandler Instance { get; } = new ErrorLogHandler();

        public string ErrorLogFilePath
        {
            get { return Path.Combine(Path.GetTempPath(), "Talvinia", GlobalFunctions.GetWindLDRFolderName(), "ErrorLog.txt"); }
        }

        public string InterfaceLogFilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(ErrorLogFilePath), "InterfaceLog.txt"); }
        }

        /// <summary>
        /// Writes time, error type, message and stack trace.
        /// </summary>
        public void AddErrorLog(ErrorLog errorLog)
        {
            Append(ErrorLogFilePath, errorLog.ErrorType, errorLog.Message, errorLog.StackTrace);
        }

        /// <summary>
        /// Writes time, direction, call, arguments and result, while interface logging is on.
        /// </summary>
        public void AddSentAppInterfaceLogNV4(string direction, string apiName, string arguments, string result)
        {
            if (GlobalFunctions.IsSaveAppInterfaceLog)
            {
                Append(InterfaceLogFilePath, direction, apiName, arguments, result);
            }
        }

        /// <summary>
        /// Interface logging is on when the program's INI has [Log] InterfaceLog=1.
        /// </summary>
        public void ReadValuesFromIniFile()
        {
            GlobalFunctions.IsSaveAppInterfaceLog = GlobalFunctions.WindLDRIni.ReadValue("Log", "InterfaceLog", false);
        }

        /// <summary>
        /// Logs the exceptions that no code catches, on any thread and in the window loop.
        /// </summary>
        public void RegisterErrorLogDelegate()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => AddException((Exception)e.ExceptionObject);
            Application.ThreadException += (sender, e) => AddException(e.Exception);
        }

        private void AddException(Exception exception)
        {
            AddErrorLog(new ErrorLog(exception.Message, exception.StackTrace, ErrorType.EXCEPTION));
        }

        private void Append(string path, params object[] fields)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + "\t" + string.Join("\t", fields) + Environment.NewLine);
            }
        }
    }
}
