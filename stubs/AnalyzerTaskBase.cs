// Stand-in for the host's AnalyzerTaskBase (namespace AnalyzerTask): the base class of every analyzer task the host runs.
using System;
using System.Collections.Generic;
using System.Data;
using Intel.SUR.Common;

namespace AnalyzerTask
{
    public abstract class AnalyzerTaskBase
    {
        protected AnalyzerTaskBase(string id, List<string> dependencies, string paramString)
        { }

        public Version AssemblyVersion => GetType().Assembly.GetName().Version;

        public abstract void Execute(AnalyzerTaskExecutionOptions options);

        public static bool DataTableIsValid(DataTable data, string version, string taskId, string systemGuid, SvcLogger logger, bool emptyIsValid)
        {
            if (data != null && (emptyIsValid || data.Rows.Count > 0))
            {
                return true;
            }
            logger.Log(SvcLogger.LogLevel.WARNING, "No data from " + taskId + " " + version + " on system " + systemGuid);
            return false;
        }

        public void LogAtlMessage(SvcLogger.LogLevel level, SvcLogger.AtlErrorCodes code, string message, string taskId)
        {
            Console.Error.WriteLine(level + " " + code + " " + taskId + ": " + message);
        }
    }
}
