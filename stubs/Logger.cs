// Stand-in for the logging library: writes "identifier severity: message" lines to standard error while enabled.
using System;

namespace Evritra.Modern.Utilities.Services.Logging
{
    public static class Logger
    {
        private static Configuration _configuration = new Configuration();

        public enum LogSeverity
        {
            Verbose
        }

        public class Configuration
        {
            public bool IsEnabled { get; set; }

            public string LogIdentifier { get; set; }
        }

        public static void Setup(Configuration configuration) => _configuration = configuration;

        public static void Log(LogSeverity severity, string format, params object[] args)
        {
            if (_configuration.IsEnabled)
            {
                Console.Error.WriteLine("{0} {1}: {2}", _configuration.LogIdentifier, severity, string.Format(format, args));
            }
        }
    }
}
