/*
 * Resolves a patient's ID number to a record number, returned as the process exit code, or opens
 * the settings window when started without arguments. Main reads the mode from the executable's
 * appSettings through the Config helpers. It then calls either AskLocal, which queries the patient
 * table over SQL Server Compact or SQL Server, or AskTcp, which sends the ID to a service and
 * returns the integer that service answers. Results are a record number, 0 for no active patient,
 * -1 for a failed query and -2 for an unreachable service, and failures are also appended to a log
 * file next to the executable. ServiceOptions calls the same lookup methods to test settings.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Globalization;
using System.Data;
using System.Configuration;

namespace NoahPatientExists
{
    static class Program
    {
        // Spousteci schema je takove, ze hlavni program, co se spousti prvni vetvi beh podle podminky ConfigBool("NoahIsLocal") (hleda APP Configuration v exe souboru).
        //
        // Pokud bool je false, pak jde o remote, a ukonci se se ctenim IDcka (SSN), ktere je preda jako retezcovy parametr.
        //
        // Pokud hodnota je TRUE, pak jde o lokalni odpoved, tedy dostupa do lokalniho noah4 serveru napojeno bu s SqlCompact4.0 (*.sdf) souboru nebo SQL databaze.
        //
        // V remote variante jsou staticke definovany port (715) a IP sluzy (localhost). Tyto hodnoty jsou lze ve skutecnosti nastavit jako AppSettings v EXE (.config) souboru.
        //

        [STAThread]
        private static int Main(string[] args)
        {
            // remote or local

            if (args.Length > 0)
            {
                // Only args[0] is used and extra arguments are ignored; a missing or unparsable
                // setting falls back to local mode.
                bool bLocal = Program.ConfigBool("NoahIsLocal", true);
                if (bLocal)
                {
                    // Local Noah server
                    bool bCompact = Program.ConfigBool("SQLCompact", true);
                    String connectionString = Program.ConfigString("SQLConnectionString", "");
                    // A missing or empty connection string fails at once with -1 instead of
                    // attempting a connection.
                    if (connectionString.Length == 0)
                    {
                        LogMessage("Connection string není zadán", ErrorLevel.error);
                        return -1;
                    }
                    // Main's return value becomes the process exit code, so the caller reads the
                    // record number from it.
                    return AskLocal(args[0], bCompact, connectionString);
                }
                else
                {
                    // Remote Fowler server
                    int port = Program.ConfigInt("RemotePort", 715);
                    String server = Program.ConfigString("RemoteServer", "localhost");
                    return AskTcp(args[0], port, server);
                }
            }
            else
                // application
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new ServiceOptions());
                return 0;
            }
        }


        /// <summary>
        /// ZJISTI HODNOTU KONFIGURAcNI PROMENNE
        /// </summary>

        public static int ConfigInt(string name, int defaultValue)
        {
            // Any value int.Parse rejects, such as "abc" or "99999999999", is caught and yields
            // defaultValue, so a bad setting never stops the program.
            try
            {

                if (ConfigurationManager.AppSettings[name] == null)
                {
                    return defaultValue;
                }
                else
                    return int.Parse(ConfigurationManager.AppSettings[name]);
            }
            catch
            {
                return defaultValue;
            }
        }


        /// <summary>
        /// bool.Parse accepts "true" or "false" in any letter case; anything else, "1" included,
        /// gives defaultValue.
        /// </summary>
        public static bool ConfigBool(string name, bool defaultValue)
        {
            try
            {
                if (ConfigurationManager.AppSettings[name] == null)
                {
                    return defaultValue;
                }
                else
                    return bool.Parse(ConfigurationManager.AppSettings[name]);
            }
            catch
            {
                return defaultValue;
            }
        }


        /// <summary>
        /// An empty value is returned as it is; only a missing key gives defaultValue, which is why
        /// Main checks the length itself.
        /// </summary>
        public static string ConfigString(string name, string defaultValue)
        {
            try
            {
                if (ConfigurationManager.AppSettings[name] == null)
                {
                    return defaultValue;
                }
                else
                    return ConfigurationManager.AppSettings[name];
            }
            catch
            {
                return defaultValue;
            }
        }


        public enum ErrorLevel
        {
            info,
            warning,
            error
        };

        /// <summary>
        /// Jednoduchy zapisovak do logu
        /// </summary>
        /// <param name="text"></param>
        /// <param name="eLevel"></param>
        public static void LogMessage(string text, ErrorLevel eLevel)
        {
            try
            {
                // Appends to a file named after the full executable path plus ".log", creating it
                // if needed; any I/O failure is swallowed, so logging can never change a lookup
                // result.
                using (TextWriter tw = File.AppendText(Application.ExecutablePath + ".log"))
                {
                    string s = "";
                    if (eLevel == ErrorLevel.info)
                        s = "INFO";
                    else if (eLevel == ErrorLevel.warning)
                        s = "WARNING";
                    else
                        s = "ERROR";
                    tw.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:sss.fff", CultureInfo.InvariantCulture) + " " + s + " " + text);
                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// Easiest TCP client
        /// </summary>

        public static int AskTcp(string ssnumber, int port, string server)
        {
            // -2 marks any failure to reach or talk to the service; otherwise the result is
            // whatever integer the service sends back.
            int iRes = -1;
            try
            {
                using (var client = new TcpClient())
                {
                    client.ReceiveTimeout = 10 * 1000;
                    client.SendTimeout = 3 * 1000;
                    var result = client.BeginConnect(server, port, null, null);
                    // Waits at most 3 seconds for the connection, so an unreachable host fails
                    // after about that long.
                    var success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(3 * 1000));
                    if (!success || client.Connected == false)
                    {
                        iRes = -2;
                        LogMessage("Unable to connect server " + server + ", port: " + port, ErrorLevel.error);
                    }
                    else
                    {
                        using (var stream = client.GetStream())
                        using (var w = new BinaryWriter(stream))
                        using (var r = new BinaryReader(stream))
                        {
                            // BinaryWriter sends a length-prefixed UTF-8 string: for "123456/789"
                            // that is one length byte, 10, followed by 10 bytes, so the service
                            // must read it the same way, as BinaryReader.ReadString does.
                            w.Write(ssnumber);
                            w.Flush();
                            // Expects exactly four bytes back, read as a little-endian Int32; no
                            // reply within the 10-second receive timeout, or a connection closed
                            // sooner, throws and gives -2.
                            iRes = r.ReadInt32();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                iRes = -2;
                LogMessage("TCP error: " + ex.Message + ", server: " + server + ", port: " + port, ErrorLevel.error);
            }
            return iRes;
        }

        /// <summary>
        /// Local DB access
        /// </summary>


        public static int AskLocal(string ssnumber, bool Compact, string connectionString)
        {
            // -1 is left in place when the query fails with an exception; a query that completes
            // ends as 0 or a record number.
            int iRes = -1;
            IDbConnection conn = null;

            try
            {
                if (Compact)
                {
                    conn = new System.Data.SqlServerCe.SqlCeConnection(connectionString);
                }
                else
                {
                    conn = new System.Data.SqlClient.SqlConnection(connectionString);
                }

                conn.Open();
                using (var command = conn.CreateCommand())
                {
                    // Inactive patients are skipped, so an ID that exists only on an inactive
                    // record reads as not found (0).
                    command.CommandText = "SELECT ID FROM PATIENT WHERE ActivePatient=1 AND SSNumber=@userid";
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@userid";
                    parameter.Value = ssnumber;
                    command.Parameters.Add(parameter);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Only the first row counts; if its ID isn't an int, for instance
                            // NULL, iRes stays -1 and then becomes 0.
                            if (reader.FieldCount > 0 && reader[0] is int)
                            {
                                iRes = reader.GetInt32(0);
                            }
                            break;
                        }
                    }
                    if (iRes == -1)
                    {
                        iRes = 0; // neexistujici ID pacienta
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage("SQL error: " + ex.Message, ErrorLevel.error);
            }

            if (conn != null)
                conn.Close();

            return iRes;
        }

    }// class program


}
