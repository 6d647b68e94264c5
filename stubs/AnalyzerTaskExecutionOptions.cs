// Stand-in for the host's AnalyzerTaskExecutionOptions (namespace AnalyzerTask): what the host hands a task to run on.
using Intel.SUR.Common;

namespace AnalyzerTask
{
    public class AnalyzerTaskExecutionOptions
    {
        public string IdcDatabaseFilename { get; set; }
        public string CollectorDataLocation { get; set; }
        public string SystemGuid { get; set; }
        public SvcLogger Logger { get; set; }
        public bool CollectorIdleAwarenessSetting { get; set; }
    }
}
