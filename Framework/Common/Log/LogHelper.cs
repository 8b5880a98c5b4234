using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Common.Log
{
    /// <summary>
    /// How serious a log entry is. The tree names each level in several spellings; each spelling
    /// is an alias of its level.
    /// </summary>
    public enum ErrLevel
    {
        Normal = 0,
        Default = 0,
        MSG_NONE = 0,
        cNone = 0,
        OnlyFile = 0,
        Info = 1,
        INFO = 1,
        Information = 1,
        信息 = 1,
        cInfo = 1,
        MSG_MARK = 1,
        Debug = 2,
        DEBUG = 2,
        Trace = 2,
        FileAndDebug = 2,
        Warn = 3,
        Warning = 3,
        Error = 4,
        ERROR = 4,
        ERR = 4,
        error = 4,
        错误 = 4,
        Exception = 4,
        BUG = 4,
        Fatal = 5,
        FATAL = 5,
        CriticalError = 5,
    }

    /// <summary>
    /// The log file an entry goes to: one folder per value under the log folder.
    /// </summary>
    public enum PathEnum
    {
        Sys = 0,
        AppPath,
        ApplicationRunLogs,
        CalibrationCorePath,
        Collect,
        CommonPath,
        Debug,
        DirectionFileInCurrentProgram,
        Error,
        Exception,
        GalaLog,
        Log,
        LogCSharpDebug,
        OperationRecorder,
        Trace,
        TransferStation,
        WinApp,
    }

    public class MsgInfo
    {
        public string AddTime { get; set; }

        public string Caption { get; set; }

        public string Content { get; set; }

        public ErrLevel ErrLevel { get; set; } = ErrLevel.Normal;

        public PathEnum FileNamePath { get; set; } = PathEnum.Sys;
    }

    /// <summary>
    /// Appends entries to dated text files under Log/&lt;PathEnum&gt;/ beside the program.
    /// Logging never throws to its caller.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// The folder the log folders go in: the program's own folder.
        /// </summary>
        public static string LogRoot { get; } = Path.Combine(AppContext.BaseDirectory, "Log");

        public static void WriteLog(MsgInfo msg)
        {
            if (msg == null)
            {
                return;
            }
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}", DateTime.Now, msg.ErrLevel, msg.Caption, msg.Content);
            try
            {
                var folder = Path.Combine(LogRoot, msg.FileNamePath.ToString());
                lock (_lock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), line + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                Debug.WriteLine(line);
            }
        }

        public static void WriteLog(string caption, string content, ErrLevel errLevel = ErrLevel.Normal)
        {
            WriteLog(new MsgInfo { Caption = caption, Content = content, ErrLevel = errLevel });
        }

        public static void WriteLog(string caption, Exception ex, ErrLevel errLevel = ErrLevel.Error, PathEnum pathEnum = PathEnum.Sys)
        {
            WriteLog(new MsgInfo { Caption = caption, Content = ex?.ToString(), ErrLevel = errLevel, FileNamePath = pathEnum });
        }

        public static void WriteInfo(string content)
        {
            WriteLog(new MsgInfo { Content = content, ErrLevel = ErrLevel.Info });
        }

        public static void LogStackTrace(string caption)
        {
            WriteLog(new MsgInfo { Caption = caption, Content = Environment.StackTrace, ErrLevel = ErrLevel.Debug });
        }
    }
}
