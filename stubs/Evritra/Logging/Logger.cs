// Stand-in for the vendor's logging service: appends "time severity message" lines to a log file
// named after LogIdentifier in the user's local application data folder.
using System;
using System.IO;

namespace Evritra.Modern.Utilities.Services.Logging
{
    public static class Logger
    {
        public enum LogSeverity { Info, Warning, Error, Exception }

        public class Configuration
        {
            public bool IsEnabled { get; set; }
            public string LogIdentifier { get; set; }
        }

        private static readonly object sync = new object();
        private static Configuration config = new Configuration { IsEnabled = true, LogIdentifier = "PriroNia" };

        public static string LogFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    config.LogIdentifier ?? "PriroNia", (config.LogIdentifier ?? "PriroNia") + ".log");
            }
        }

        public static void Setup(Configuration configuration)
        {
            config = configuration ?? config;
        }

        public static void Log(LogSeverity severity, string message, params object[] args)
        {
            Write(severity.ToString(), message, args);
        }

        public static void Log(System.Exception ex, string message, params object[] args)
        {
            Write(LogSeverity.Exception.ToString(), message + " " + ex, args);
        }

        private static void Write(string severity, string message, object[] args)
        {
            if (!config.IsEnabled)
            {
                return;
            }
            string text = message ?? string.Empty;
            if (args != null && args.Length > 0)
            {
                // A bad format string is logged as written, with its arguments after it.
                try { text = string.Format(text, args); }
                catch (FormatException) { text += " " + string.Join(" ", args); }
            }
            try
            {
                lock (sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + severity + " " + text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
