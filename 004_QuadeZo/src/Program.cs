/*
 * Sends each audiometer result file named on the command line to the pipe server as one record.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Reflection;

namespace QuadeZo
{
    public static class Program
    {
        /// <summary>
        /// The name of the named pipe the pipe server creates.
        /// </summary>
        public const string PipeName = "QuadeZoAudioData";

        public static void Main(string[] args)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
            {
                pipe.Connect();
                TaltavexXml taltavex = new TaltavexXml(pipe);
                foreach (string file in args)
                {
                    taltavex.ProcessData(file);
                }
            }
        }

        /// <summary>
        /// Appends a timestamped line to QuadeZo.exe.log beside the program; a failure to write is
        /// ignored.
        /// </summary>
        public static void WriteError(string text)
        {
            try
            {
                using (TextWriter tw = File.AppendText(Assembly.GetExecutingAssembly().Location + ".log"))
                {
                    tw.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + text);
                }
            }
            catch
            {
            }
        }
    }
}
