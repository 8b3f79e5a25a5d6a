/*
 * Stand-in for the Fowler patient service, a program on the Noah4 server's machine: it listens
 * on this machine's TCP port, reads the length-prefixed ID number that NoahPatientExists sends,
 * looks it up among the active patients of an SQLite database file and answers the patient's ID
 * as an Int32 (0 when there is none, -1 when the query fails).
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Mono.Data.Sqlite;

namespace NoahFowlerPatients
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port))
            {
                Console.WriteLine("NoahFowlerPatients: stand-in for the Fowler patient service.");
                Console.WriteLine("Start it as: NoahFowlerPatients.exe <port> <database file>");
                return 1;
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + port + ", database " + args[1]);
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var ssnumber = new BinaryReader(stream).ReadString();
                    var id = Find(ssnumber, args[1]);
                    Console.WriteLine(ssnumber + " -> " + id);
                    new BinaryWriter(stream).Write(id);
                }
            }
        }

        private static int Find(string ssnumber, string databaseFile)
        {
            try
            {
                using (var connection = new SqliteConnection("Data Source=" + databaseFile))
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = "SELECT ID FROM PATIENT WHERE ActivePatient=1 AND SSNumber=@userid";
                    command.Parameters.Add(new SqliteParameter("@userid", ssnumber));
                    var id = command.ExecuteScalar();
                    return id is int ? (int) id : 0;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SQL error: " + ex.Message);
                return -1;
            }
        }
    }
}
