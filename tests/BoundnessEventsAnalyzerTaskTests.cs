/*
 * Builds temporary SQLite IDC databases from fixed samples, runs the boundness task on them and
 * reads back the BOUNDNESSEVENTS rows it writes. Each expected duration is the time from an
 * icon-state sample to the first foreground-app change after it, held as text in milliseconds.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using AnalyzerTask;
using Intel.SUR.Common;
using Xunit;
using Task = BoundnessEventsAnalyzerTask.BoundnessEventsAnalyzerTask;

public class BoundnessEventsAnalyzerTaskTests
{
    // Full screen 30 s, single app 7.25 s, another state, full screen 2 s, and full screen with no later app change.
    const string Samples = @"
        INSERT INTO ICON_STATES VALUES ('2026-12-01 10:00:00', 'ICON_STATE_FULL_SCREEN'),
            ('2026-12-01 10:01:00', 'ICON_STATE_SINGLE_APP_DEAMONS_ONLY'), ('2026-12-01 10:02:00', 'ICON_STATE_MULTI_APP'),
            ('2026-12-01 10:03:00', 'ICON_STATE_FULL_SCREEN'), ('2026-12-01 10:05:00', 'ICON_STATE_FULL_SCREEN');
        INSERT INTO FOREGROUND_APPS VALUES ('2026-12-01 10:00:30', 'game', 101), ('2026-12-01 10:01:07.250', 'editor', 202),
            ('2026-12-01 10:02:30', 'shell', 303), ('2026-12-01 10:03:02', 'mail', 404);";

    /// <summary>
    /// Each call gets its own temporary folder for both the IDC file and the output, so runs never
    /// share a database; null samples leave the IDC file absent.
    /// </summary>
    static AnalyzerTaskExecutionOptions Options(string samples)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        string idc = Path.Combine(folder, "idc.db");
        if (samples != null)
        {
            Query(idc, "CREATE TABLE ICON_STATES(ts TEXT, icon_state TEXT); CREATE TABLE FOREGROUND_APPS(ts TEXT, app_name TEXT, pid INTEGER);" + samples);
        }
        return new AnalyzerTaskExecutionOptions { IdcDatabaseFilename = idc, CollectorDataLocation = folder, SystemGuid = "test", Logger = new SvcLogger() };
    }

    /// <summary>
    /// Opening the connection creates a missing file, which is how Options makes idc.db.
    /// </summary>
    static DataTable Query(string path, string sql)
    {
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path))
        {
            connection.Open();
            DataTable result = new DataTable();
            result.Load(new SQLiteCommand(sql, connection).ExecuteReader());
            return result;
        }
    }

    [Fact]
    public void ExecuteWritesTheBoundnessEventsThatLastPastTheThreshold()
    {
        AnalyzerTaskExecutionOptions options = Options(Samples);
        new Task(new List<string>()).Execute(options);

        DataTable rows = Query(Path.Combine(options.CollectorDataLocation, Task.BoundnessDbName),
            "SELECT event_name, value_level1, value_level2, duration_ms FROM BOUNDNESSEVENTS ORDER BY ts");
        Assert.Equal(2, rows.Rows.Count);
        // 10:00:00 full screen to game at 10:00:30 gives 30000 ms.
        Assert.Equal(new object[] { "ICON_STATE_FULL_SCREEN", "game", "101", "30000" }, rows.Rows[0].ItemArray);
        // 10:01:00 to editor at 10:01:07.250 gives 7250; the multi-app sample and the 2 s full
        // screen give no row.
        Assert.Equal(new object[] { "ICON_STATE_SINGLE_APP_DEAMONS_ONLY", "editor", "202", "7250" }, rows.Rows[1].ItemArray);
    }

    [Fact]
    public void GenerateBoundnessDataKeepsShorterEventsUnderALowerThreshold()
    {
        DataTable data = Task.GenerateBoundnessData(Options(Samples), 2000);

        Assert.Equal(3, data.Rows.Count);
        // 10:03:00 to mail at 10:03:02 is 2000 ms, so a duration equal to the threshold is kept.
        Assert.Equal("2000", data.Rows[2]["duration_ms"]);
    }

    [Fact]
    public void ExecuteWritesNoDatabaseForAMissingIdcOrNoQualifyingSample()
    {
        // A missing IDC file, then a lone full-screen sample with no later app change.
        foreach (string samples in new[] { null, "INSERT INTO ICON_STATES VALUES ('2026-12-01 10:03:00', 'ICON_STATE_FULL_SCREEN');" })
        {
            AnalyzerTaskExecutionOptions options = Options(samples);
            new Task(new List<string>()).Execute(options);

            Assert.False(File.Exists(Path.Combine(options.CollectorDataLocation, Task.BoundnessDbName)));
            // The task must not create a missing IDC file.
            Assert.Equal(samples != null, File.Exists(options.IdcDatabaseFilename));
        }
    }
}
