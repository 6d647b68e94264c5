// Stand-in for the SvcLogger of the host's common library (Intel.SUR.Common): writes each line to standard error.
using System;

namespace Intel.SUR.Common
{
    public class SvcLogger
    {
        public enum LogLevel { ERROR, WARNING }

        public enum AtlErrorCodes { SVC_UNKNOWN_ERROR }

        public void Log(LogLevel level, string message)
        {
            Console.Error.WriteLine(level + ": " + message);
        }
    }
}
