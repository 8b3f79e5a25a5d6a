/*
 * Tests the patient lookup program end to end by running it under mono and reading its exit code.
 * The constructor copies the executable and its SqlServerCe assembly into a fresh temp folder and
 * builds patients.sqlite there, so each test works on its own copy, and Dispose deletes the
 * folder. A test first calls Configure to write the program's appSettings file. Lookup then runs
 * the program once per number, and Log reads the log file the program leaves beside itself. The
 * remote test also starts the patient service on a port that FreePort found unused.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Mono.Data.Sqlite;
using Xunit;

namespace NoahPatientExists.Tests
{
    /// <summary>
    /// Runs NoahPatientExists.exe as a process from a folder of its own, with a .config and an
    /// SQLite patient table made here. Exit codes are 0 to 255, so -1 reads as 255 and -2 as 254.
    /// </summary>
    public class LookupTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps folders apart, and xUnit creates one instance per test, so
        /// no two tests share a folder or database.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "noah-" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        public LookupTests()
        {
            Directory.CreateDirectory(folder);
            foreach (var file in new[] {"NoahPatientExists.exe", "System.Data.SqlServerCe.dll"})
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            database = Path.Combine(folder, "patients.sqlite");
            using (var connection = new SqliteConnection("Data Source=" + database))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // Three rows cover the cases the tests need: 7 is an active match, 9 matches but
                // is inactive and is expected to give 0, and 12 is active and used by the remote
                // test.
                command.CommandText = "CREATE TABLE PATIENT (ID INT, SSNumber TEXT, ActivePatient INT);" +
                                      "INSERT INTO PATIENT VALUES (7, '123456/789', 1), (9, '111111/111', 0), (12, '222222/222', 1);";
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Settings come in key/value pairs: settings[0] is a key, settings[1] its value, and so
        /// on, so the count must be even. For example, Configure("NoahIsLocal", "True") writes
        /// &lt;add key="NoahIsLocal" value="True" /&gt;. Each call rewrites the whole file, so only
        /// the last call's settings apply.
        /// </summary>
        private void Configure(params string[] settings)
        {
            var lines = "";
            for (var i = 0; i < settings.Length; i += 2)
                lines += "<add key=\"" + settings[i] + "\" value=\"" + settings[i + 1] + "\" />";
            File.WriteAllText(Path.Combine(folder, "NoahPatientExists.exe.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings>" + lines + "</appSettings></configuration>");
        }

        private static Process Start(string exe, string arguments)
        {
            // The path is quoted so a temp folder with spaces stays one argument. UseShellExecute
            // must be false for output redirection, which the remote test uses to read the
            // service's first line.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) {UseShellExecute = false, RedirectStandardOutput = true};
            // MONO_IOMAP=all makes mono map Windows-style paths, such as backslashes and case
            // differences, for the programs it runs.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private int Lookup(string ssnumber)
        {
            // The number is quoted so it reaches the program as a single argument.
            using (var process = Start(Path.Combine(folder, "NoahPatientExists.exe"), "\"" + ssnumber + "\""))
            {
                // ExitCode can be read only after the process has ended, so WaitForExit must come
                // first.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private string Log
        {
            get
            {
                var log = Path.Combine(folder, "NoahPatientExists.exe.log");
                // An empty string when no log exists makes Assert.Contains fail with a plain
                // message instead of a missing-file exception.
                return File.Exists(log) ? File.ReadAllText(log) : "";
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The listener stops at once, so the port is only
            // likely to be free when the program or service later binds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void LocalCompactLookupGivesTheActivePatientsId()
        {
            Configure("NoahIsLocal", "True", "SQLCompact", "True", "SQLConnectionString", "Data Source=" + database);

            Assert.Equal(7, Lookup("123456/789"));
            Assert.Equal(0, Lookup("111111/111"));
            // A number with no row at all also gives 0, the same as the inactive patient.
            Assert.Equal(0, Lookup("999999/999"));
        }

        [Fact]
        public void FailedQueryGivesMinusOneAndIsLogged()
        {
            // The constructor never filled empty.sqlite, so it has no PATIENT table and the
            // program's query fails.
            Configure("NoahIsLocal", "True", "SQLCompact", "True", "SQLConnectionString", "Data Source=" + Path.Combine(folder, "empty.sqlite"));

            Assert.Equal(255, Lookup("123456/789"));
            Assert.Contains("ERROR SQL error", Log);
        }

        [Fact]
        public void MissingConnectionStringGivesMinusOneAtOnce()
        {
            // SQLCompact is left out and the connection string is empty, and the program is
            // expected to give up before trying any database.
            Configure("NoahIsLocal", "True", "SQLConnectionString", "");

            Assert.Equal(255, Lookup("123456/789"));
            Assert.Contains("Connection string", Log);
        }

        [Fact]
        public void FullSqlServerLookupGoesThroughSqlClient()
        {
            // SQLCompact False selects the full SQL Server client. Nothing listens on the chosen
            // port, and Connect Timeout=2 keeps the failure quick. The logged SQL error shows
            // which path was taken.
            Configure("NoahIsLocal", "True", "SQLCompact", "False", "SQLConnectionString", "Server=localhost," + FreePort() + ";Connect Timeout=2");

            Assert.Equal(255, Lookup("123456/789"));
            Assert.Contains("ERROR SQL error", Log);
        }

        [Fact]
        public void RemoteLookupAsksTheServiceAndGivesMinusTwoWhenItIsGone()
        {
            var port = FreePort();
            Configure("NoahIsLocal", "False", "RemoteServer", "localhost", "RemotePort", port.ToString());
            // The service receives the port and the same database as its two arguments.
            using (var service = Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoahFowlerPatients.exe"), port + " \"" + database + "\""))
            {
                service.StandardOutput.ReadLine(); // Listening on ...
                Assert.Equal(12, Lookup("222222/222"));
                Assert.Equal(0, Lookup("111111/111"));
                service.Kill();
                service.WaitForExit();
            }

            // Once the service is killed, nothing listens on the port and the program exits with
            // -2, which reads as 254.
            Assert.Equal(254, Lookup("222222/222"));
            Assert.Contains("ERROR", Log);
        }
    }
}
