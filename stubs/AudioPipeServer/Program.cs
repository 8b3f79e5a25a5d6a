/*
 * Stand-in for the pipe server, the program that takes QuadeZo's records: it creates the named
 * pipe, reads packets (an id byte, then one AudioPipeData record) and prints each packet's id and
 * the record's measured slots by frequency. It serves one client after another until stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using QuadeZo;

namespace AudioPipeServer
{
    public static class Program
    {
        private static readonly string[] Names =
        {
            "shLeftAir", "shRightAir", "shLeftBone", "shRightBone", "shLeftMCL", "shRightMCL",
            "shLeftUCL", "shRightUCL", "shLeftSISI", "shRightSISI"
        };

        public static void Main()
        {
            int length = AudioPipeData.getBytes(new AudioPipeData()).Length;
            while (true)
            {
                using (var pipe = new NamedPipeServerStream(QuadeZo.Program.PipeName, PipeDirection.In))
                {
                    Console.WriteLine("Waiting on pipe " + QuadeZo.Program.PipeName);
                    pipe.WaitForConnection();
                    int id;
                    while ((id = pipe.ReadByte()) != -1)
                    {
                        var bytes = new BinaryReader(pipe).ReadBytes(length);
                        Console.WriteLine("Packet " + id + ", " + bytes.Length + " bytes");
                        Print(bytes);
                    }
                }
            }
        }

        private static void Print(byte[] bytes)
        {
            var record = new AudioPipeData();
            var arrays = record.Arrays;
            var offset = 0;
            for (var a = 0; a < arrays.Length; a++)
            {
                for (var i = 0; i < arrays[a].Length && offset + 1 < bytes.Length; i++, offset += 2)
                    arrays[a][i] = BitConverter.ToInt16(bytes, offset);
                var sisi = a >= 8;
                var frequencies = sisi ? AudioPipeData.SisiFrequencies : AudioPipeData.Frequencies;
                var parts = new List<string>();
                if (!sisi) parts.Add("masking flag " + arrays[a][0]);
                foreach (var frequency in frequencies)
                {
                    var index = sisi ? AudioPipeData.FreqIndexSisi(frequency) : AudioPipeData.FreqIndex(frequency);
                    if (arrays[a][index] == AudioPipeData.NotMeasured) continue;
                    var part = frequency + " Hz " + arrays[a][index] + " dB";
                    if (arrays[a][index + 1] != AudioPipeData.NotMeasured)
                        part += (sisi ? " " : " masking ") + arrays[a][index + 1] + (sisi ? " %" : " dB");
                    parts.Add(part);
                }
                Console.WriteLine(Names[a] + ": " + string.Join(", ", parts));
            }
        }
    }
}
