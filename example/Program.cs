// Plays the host's part: dotnet run --project example -- <IDC database> <output folder>
using System;
using System.Collections.Generic;
using AnalyzerTask;
using Intel.SUR.Common;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // args[0] is the IDC database and args[1] the output folder; with fewer than two
            // arguments this throws IndexOutOfRangeException.
            AnalyzerTaskExecutionOptions options = new AnalyzerTaskExecutionOptions
            {
                IdcDatabaseFilename = args[0],
                CollectorDataLocation = args[1],
                SystemGuid = Environment.MachineName,
                Logger = new SvcLogger()
            };
            // Runs the task once with an empty dependency list; its output lands in the folder
            // given as args[1].
            new BoundnessEventsAnalyzerTask.BoundnessEventsAnalyzerTask(new List<string>()).Execute(options);
        }
    }
}
