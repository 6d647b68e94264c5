// Stand-in for the icon-state reader of the host (namespace AnalyzerTask): reads the mouse icon-state samples of a
// collector's IDC database (SQLite), schema ICON_STATES(ts, icon_state) and FOREGROUND_APPS(ts, app_name, pid).
// Idle awareness is not modelled.
using System.Data;
using System.IO;
using Intel.SUR.Common;

namespace AnalyzerTask
{
    public enum IconStates
    {
        ICON_STATE_SINGLE_APP_DEAMONS_ONLY,
        ICON_STATE_FULL_SCREEN
    }

    public record IconStateCol(string Key);

    public class IconStateCols
    {
        public static IconStateCol MeasurementTime       = new IconStateCol("ts");
        public static IconStateCol IconState             = new IconStateCol("icon_state");
        public static IconStateCol NextForegroundAppTs   = new IconStateCol("next_ts");
        public static IconStateCol NextForegroundAppName = new IconStateCol("next_app_name");
        public static IconStateCol NextForegroundPid     = new IconStateCol("next_pid");
    }

    public class IconState
    {
        /// <summary>
        /// Each icon-state sample with the first foreground-app change after it; null when the IDC file does not exist.
        /// </summary>
        public static DataTable GetMouseIconStates(string idcDatabaseFilename, SvcLogger logger, bool idleAwareness)
        {
            if (!File.Exists(idcDatabaseFilename))
            {
                logger.Log(SvcLogger.LogLevel.ERROR, "IDC database not found: " + idcDatabaseFilename);
                return null;
            }

            using (DBQueryEngine dbQueryEngine = new DBQueryEngine())
            {
                dbQueryEngine.InitDBConnection(idcDatabaseFilename, logger);
                return dbQueryEngine.RunQuery(@"SELECT i.ts, i.icon_state, f.ts AS next_ts, f.app_name AS next_app_name, f.pid AS next_pid
                    FROM ICON_STATES i LEFT JOIN FOREGROUND_APPS f ON f.ts = (SELECT MIN(ts) FROM FOREGROUND_APPS WHERE ts > i.ts)
                    ORDER BY i.ts", null);
            }
        }
    }
}
