/*
 * Turns mouse icon-state rows from the IDC database into boundness events and writes them to a
 * database file in the collector data location. Execute builds the rows with
 * GenerateBoundnessData, checks them with DataTableIsValid, and only then calls
 * GenerateBoundnessDB to create the table and insert them. Any exception is logged in Execute and
 * not rethrown.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using AnalyzerTask;
using Intel.SUR.Common;

namespace BoundnessEventsAnalyzerTask
{
    /// <summary>
    /// Column names shared by the in-memory DataTable and the BOUNDNESSEVENTS table, so the two
    /// stay aligned by name.
    /// </summary>
    public class BoundnessEventCols
    {
        public static string MeasurementTime = "ts";
        public static string EventName       = "event_name";
        public static string Value1          = "value_level1";
        public static string Value2          = "value_level2";
        public static string Value3          = "value_level3";
        public static string Duration        = "duration_ms";
    }

    public class BoundnessEventsAnalyzerTask : AnalyzerTaskBase
    {
        /// <summary>
        /// A row becomes an event only if its icon-state text equals one of these two enum names
        /// exactly, because the check is a string comparison.
        /// </summary>
        public static List<String> boundnessEventStates = new List<String>
        {
            Enum.GetName(typeof(IconStates), IconStates.ICON_STATE_SINGLE_APP_DEAMONS_ONLY),
            Enum.GetName(typeof(IconStates), IconStates.ICON_STATE_FULL_SCREEN)
        };

        public const string ID = "BoundnessEventsAnalyzerTask";
        public const string BoundnessDbName = "boundnessEvents.atldb";
        /// <summary>
        /// Minimum duration in milliseconds. It is an instance field, so Execute passes it into the
        /// static GenerateBoundnessData.
        /// </summary>
        public int BoundnessDurEventsThreshold = 5000;

        public BoundnessEventsAnalyzerTask(List<string> dependencies, string paramString = null)
            : base(ID, dependencies, paramString)
        { }


        public override void Execute(AnalyzerTaskExecutionOptions options)
        {
            try
            {
                DataTable data = GenerateBoundnessData(options, BoundnessDurEventsThreshold);
                // When validation fails, the task returns without creating or touching the
                // database file.
                if (!DataTableIsValid(data, base.AssemblyVersion.ToString(), ID, options.SystemGuid, options.Logger, false))
                {
                    return;
                }

                this.GenerateBoundnessDB(data, options.Logger, options);
            }
            catch (Exception e)
            {
                // The wrapped exception from GenerateBoundnessDB also ends here. The ATL message
                // carries only e.Message, while the logger gets the full e.ToString(), and the
                // caller sees a normal return.
                base.LogAtlMessage(SvcLogger.LogLevel.ERROR, SvcLogger.AtlErrorCodes.SVC_UNKNOWN_ERROR, "Exception while running Boundness Alyzer Task: " + e.Message, ID);
                options.Logger.Log(SvcLogger.LogLevel.ERROR, "Exception while running Boundness Alyzer Task" + e.ToString());
            }
        }

        /// <summary>
        /// Every column is typed String, so timestamps and durations are stored as text.
        /// </summary>
        public static DataTable CreateBoundnessDataTable()
        {
            DataTable data = new DataTable();
            data.Columns.Add(BoundnessEventCols.MeasurementTime, typeof(String));
            data.Columns.Add(BoundnessEventCols.EventName, typeof(String));
            data.Columns.Add(BoundnessEventCols.Value1, typeof(String));
            data.Columns.Add(BoundnessEventCols.Value2, typeof(String));
            data.Columns.Add(BoundnessEventCols.Value3, typeof(String));
            data.Columns.Add(BoundnessEventCols.Duration, typeof(String));
            return data;
        }

        /// <summary>
        /// Generates Boundness Data
        /// </summary>
        /// <param name="options">Analyzer task execution options containing DB locations</param>
        /// <param name="boundnessThreshold">Boundness Time Threshold </param>
        /// <returns>Datatable with Boundness Data</returns>
        public static DataTable GenerateBoundnessData(AnalyzerTaskExecutionOptions options, int boundnessThreshold)
        {
            DataTable boundnessDt = CreateBoundnessDataTable();

            //Get Rows of IDC table where matches the criteria for boundness
            DataTable idcDt = IconState.GetMouseIconStates(options.IdcDatabaseFilename, options.Logger, options.CollectorIdleAwarenessSetting);

            // With no source table, null is returned instead of an empty table, and Execute passes
            // that null on to DataTableIsValid.
            if(idcDt == null)
                return idcDt;

            foreach (DataRow row in idcDt.Rows)
            {
                // Rows outside the boundness states are skipped, and so are rows with no next
                // foreground timestamp, because the duration needs that end time.
                if (!boundnessEventStates.Contains(row[IconStateCols.IconState.Key].ToString()) || String.IsNullOrEmpty(row[IconStateCols.NextForegroundAppTs.Key].ToString()))
                   continue;

                // DateTime.Parse uses the current culture. Text it cannot parse throws, which ends
                // the whole run in Execute's catch.
                DateTime startTime  = DateTime.Parse(row[IconStateCols.MeasurementTime.Key].ToString());
                DateTime endTime    = DateTime.Parse(row[IconStateCols.NextForegroundAppTs.Key].ToString());
                double durationMs = (endTime - startTime).TotalMilliseconds;
                // With the 5000 threshold, a start of 10:00:00 and a next app at 10:00:04.5 gives
                // 4500, which is skipped. A next app at 10:00:06 gives 6000, which is kept, and
                // exactly 5000 is also kept.
                if (durationMs < boundnessThreshold)
                    continue;

                DataRow dataRow                     = boundnessDt.NewRow();
                // The start time is re-formatted with the current culture, so the stored text can
                // differ from the source timestamp text.
                dataRow[BoundnessEventCols.MeasurementTime]    = startTime.ToString();
                dataRow[BoundnessEventCols.EventName]          = row[IconStateCols.IconState.Key].ToString();
                dataRow[BoundnessEventCols.Value1]             = row[IconStateCols.NextForegroundAppName.Key];
                dataRow[BoundnessEventCols.Value2]             = row[IconStateCols.NextForegroundPid.Key].ToString();
                // The third value level is always written as an empty string.
                dataRow[BoundnessEventCols.Value3]             = string.Empty;
                // Stored as text, for example "6000", or with decimals when the timestamps carry
                // fractional milliseconds.
                dataRow[BoundnessEventCols.Duration]           = durationMs.ToString();
                boundnessDt.Rows.Add(dataRow);
            }
            return boundnessDt;
        }

        /// <summary>
        /// Generates the Boundness Database
        /// </summary>
        /// <param name="data">Datatable with boundness data</param>
        private void GenerateBoundnessDB(DataTable data, SvcLogger logger, AnalyzerTaskExecutionOptions options)
        {
            // The using block disposes the query engine even when creation or insertion throws.
            using (DBQueryEngine dbQueryEngine = new DBQueryEngine())
            {
                String dbPath = Path.Combine(options.CollectorDataLocation, BoundnessDbName);

                try
                {
                    dbQueryEngine.InitDBConnection(dbPath, logger);

                    // IF NOT EXISTS lets repeated runs reuse an existing table, so new rows are
                    // added alongside rows from earlier runs.
                    string createStatement = @"create table IF NOT EXISTS BOUNDNESSEVENTS(
                                                             " + BoundnessEventCols.MeasurementTime + @" string,
                                                             " + BoundnessEventCols.EventName + @" string,
                                                             " + BoundnessEventCols.Value1 + @" string,
                                                             " + BoundnessEventCols.Value2 + @" string,
                                                             " + BoundnessEventCols.Value3 + @" string,
                                                             " + BoundnessEventCols.Duration + @" string
                                                             )";

                    //Create table 
                    dbQueryEngine.RunQuery(createStatement, null);

                    // The six placeholders and column names follow the same order as the columns
                    // built in CreateBoundnessDataTable.
                    string insertStatement = @"INSERT INTO BOUNDNESSEVENTS ( 
                                            " + BoundnessEventCols.MeasurementTime + @", 
                                            " + BoundnessEventCols.EventName + @", 
                                            " + BoundnessEventCols.Value1 + @", 
                                            " + BoundnessEventCols.Value2 + @", 
                                            " + BoundnessEventCols.Value3 + @", 
                                            " + BoundnessEventCols.Duration + @") VALUES (?,?,?,?,?,?)";

                    dbQueryEngine.InsertDataTableInto(dbPath, data, insertStatement);
                }
                catch (Exception e)
                {
                    // The wrap keeps the original details only as text, then Execute's catch logs
                    // it.
                    throw new Exception("Error Generating Boundness DB:" + e.ToString());
                }
            }
        }
    }
}
