/*
 * Tests the conversion of Taltavex result XML into the fixed-layout audio record and the sending
 * of that record over a named pipe. Helpers build TonePoint, ToneCurve and SISIPoint fragments as
 * strings and wrap them in a SaveSession document, written to a temp folder owned by each test.
 * Convert parses such a file into an AudioPipeData record, and SendThroughPipe runs the program's
 * Main on files while capturing every byte it sends. The tests cover routing of curves, masking
 * slots and flag, dropped points, SISI percentages, and what happens to files after sending.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace QuadeZo.Tests
{
    public class TaltavexXmlTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "quadezo-" + Guid.NewGuid().ToString("N"));

        public TaltavexXmlTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The defaults give an unmasked point with a Saved status. Passing status "" drops the
        /// Status element, which the conversion treats as incomplete data.
        /// </summary>
        private static string TonePoint(string frequency, string level, string masked = "false", string masking = "0", string status = "<Status>Saved</Status>")
        {
            return "<TonePoint><Frequency>" + frequency + "</Frequency><StimulusIntensity>" + level + "</StimulusIntensity><IsMaskingOn>" +
                   masked + "</IsMaskingOn><MaskingIntensity>" + masking + "</MaskingIntensity>" + status + "</TonePoint>";
        }

        private static string ToneCurve(string ear, string test, string conduction, params string[] points)
        {
            return "<ToneCurve><ID><Ear>" + ear + "</Ear><Test>" + test + "</Test><Conduction>" + conduction + "</Conduction></ID><Points>" +
                   string.Concat(points) + "</Points></ToneCurve>";
        }

        private static string SisiPoint(int frequency, int intensity, int answers, int increments)
        {
            return "<SISIPoint><Frequency>" + frequency + "</Frequency><Intensity>" + intensity + "</Intensity><ModulationSize>10</ModulationSize><NumberOfAnswers>" +
                   answers + "</NumberOfAnswers><NumberOfIncrements>" + increments + "</NumberOfIncrements><WasTimedOut>false</WasTimedOut></SISIPoint>";
        }

        private string ResultFile(string toneCurves, string sisiCurves = "")
        {
            // Each call writes a new, uniquely named file, so several result files in one test
            // never collide.
            var file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><SaveSession><DeviceData><Name>AC40</Name></DeviceData><ToneData><Curves>" + toneCurves +
                                    "</Curves></ToneData><SISIData><Curves>" + sisiCurves + "</Curves></SISIData></SaveSession>");
            return file;
        }

        private AudioPipeData Convert(string toneCurves, string sisiCurves = "")
        {
            return TaltavexXml.ParseXml(ResultFile(toneCurves, sisiCurves)).DeviceDataToAudioData();
        }

        private static short Level(short[] tone, int frequency)
        {
            // FreqIndex maps a frequency to its level slot in a tone array and returns -1 for a
            // frequency without one, such as 300 Hz.
            return tone[AudioPipeData.FreqIndex(frequency)];
        }

        /// <summary>
        /// Runs QuadeZo's Main on the files while this test serves the pipe, and returns all it sent.
        /// </summary>
        private static byte[] SendThroughPipe(params string[] files)
        {
            // The server must exist before Main runs, because Main connects to it as the client.
            // Main runs on another task because WaitForConnection blocks this thread. CopyTo reads
            // until Main closes the pipe, and run.Wait rethrows any exception from Main.
            using (var server = new NamedPipeServerStream(Program.PipeName, PipeDirection.In))
            {
                var run = Task.Run(() => Program.Main(files));
                server.WaitForConnection();
                var received = new MemoryStream();
                server.CopyTo(received);
                run.Wait();
                return received.ToArray();
            }
        }

        [Fact]
        public void ResultFileIsSentAsOnePacketAndDeleted()
        {
            var file = ResultFile(ToneCurve("Left", "Threshold", "Air", TonePoint("250", "15"), TonePoint("1000", "0", "true", "40")));
            // Main leaves a copy named audioData.xml beside the assembly. Deleting it first makes
            // the later File.Exists check prove that this run wrote it.
            var backup = Path.Combine(Path.GetDirectoryName(typeof (Program).Assembly.Location), "audioData.xml");
            File.Delete(backup);

            var packet = SendThroughPipe(file);

            // The stream holds one leading byte followed by 400 bytes of Int16 values, and the
            // leading byte is 2.
            Assert.Equal(1 + 400, packet.Length);
            Assert.Equal(2, packet[0]);
            // shLeftAir comes first: the masking flag, then 125 Hz, its masking, 250 Hz, ...
            Assert.Equal(1, BitConverter.ToInt16(packet, 1));
            // No 125 Hz point was in the file, so its slot still holds NotMeasured.
            Assert.Equal(AudioPipeData.NotMeasured, BitConverter.ToInt16(packet, 1 + 2 * 1));
            Assert.Equal(15, BitConverter.ToInt16(packet, 1 + 2 * 3));
            // Index 9 is the 1000 Hz level, where 0 is a real measurement. Index 10 holds that
            // point's masking level, 40.
            Assert.Equal(0, BitConverter.ToInt16(packet, 1 + 2 * 9));
            Assert.Equal(40, BitConverter.ToInt16(packet, 1 + 2 * 10));
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(backup));
        }

        [Fact]
        public void BadInputIsLoggedAndSendsNothingWhileTheRunGoesOn()
        {
            var malformed = Path.Combine(folder, "malformed.xml");
            File.WriteAllText(malformed, "<SaveSession><ToneData>");
            var good = ResultFile(ToneCurve("Right", "Threshold", "Air", TonePoint("500", "30")));
            // The program logs to its own assembly path with .log appended.
            var log = typeof (Program).Assembly.Location + ".log";

            // The missing and malformed files produce no bytes, so the whole stream is exactly the
            // single packet built from the good file.
            var packets = SendThroughPipe(Path.Combine(folder, "missing.xml"), malformed, good);

            Assert.Equal(1 + 400, packets.Length);
            Assert.Contains("ParseXML exception: Could not find file", File.ReadAllText(log));
            Assert.False(File.Exists(malformed));
        }

        [Fact]
        public void CurvesAreRoutedByConductionTestAndEarInAnyCase()
        {
            // Each curve has its own level at 250 Hz, so the value in each array shows which curve
            // landed there. The last curve, MCL on bone, has no array and must not overwrite any
            // of the eight.
            var record = Convert(
                ToneCurve("left", "THRESHOLD", "air", TonePoint("250", "1")) +
                ToneCurve("Right", "Threshold", "Air", TonePoint("250", "2")) +
                ToneCurve("Left", "Threshold", "Bone", TonePoint("250", "3")) +
                ToneCurve("RIGHT", "threshold", "BONE", TonePoint("250", "4")) +
                ToneCurve("Left", "mcl", "Air", TonePoint("250", "5")) +
                ToneCurve("Right", "MCL", "Air", TonePoint("250", "6")) +
                ToneCurve("Left", "UCL", "Air", TonePoint("250", "7")) +
                ToneCurve("right", "ucl", "Air", TonePoint("250", "8")) +
                ToneCurve("Left", "MCL", "Bone", TonePoint("250", "9")));

            short[][] expected = {record.shLeftAir, record.shRightAir, record.shLeftBone, record.shRightBone,
                record.shLeftMCL, record.shRightMCL, record.shLeftUCL, record.shRightUCL};
            for (var i = 0; i < expected.Length; i++)
                Assert.Equal(i + 1, Level(expected[i], 250));
        }

        [Fact]
        public void MaskingFillsItsSlotAndFlagOnlyWithAValidLevel()
        {
            // Left 500 Hz has masking 200, so neither its masking slot nor the flag at index 0 is
            // set. Left 1000 Hz is unmasked, so its slot stays empty. Right 500 Hz with masking 60
            // sets both the flag and its slot, and "True" shows that the flag is read in any case.
            var record = Convert(
                ToneCurve("Left", "Threshold", "Air", TonePoint("500", "20", "true", "200"), TonePoint("1000", "25", "false", "50")) +
                ToneCurve("Right", "Threshold", "Air", TonePoint("500", "20", "True", "60")));

            Assert.Equal(0, record.shLeftAir[0]);
            Assert.Equal(20, Level(record.shLeftAir, 500));
            Assert.Equal(AudioPipeData.NotMeasured, record.shLeftAir[AudioPipeData.FreqIndex(500) + 1]);
            Assert.Equal(AudioPipeData.NotMeasured, record.shLeftAir[AudioPipeData.FreqIndex(1000) + 1]);
            Assert.Equal(1, record.shRightAir[0]);
            Assert.Equal(60, record.shRightAir[AudioPipeData.FreqIndex(500) + 1]);
        }

        [Fact]
        public void PointsWithoutASlotOrValidLevelOrCompleteDataAreDropped()
        {
            // Each point tests one rule: 300 has no slot, 130 and -15 are out of range, 3000 lacks
            // a Status, "abc" and "x" don't parse, and 8000 at -10 and 125 at 120 are still
            // accepted.
            var record = Convert(ToneCurve("Left", "Threshold", "Air",
                TonePoint("300", "20"), TonePoint("2000", "130"), TonePoint("4000", "-15"),
                TonePoint("3000", "20", status: ""), TonePoint("abc", "20"), TonePoint("6000", "x"),
                TonePoint("8000", "-10"), TonePoint("125", "120")));

            Assert.Equal(-1, AudioPipeData.FreqIndex(300));
            Assert.Equal(AudioPipeData.NotMeasured, Level(record.shLeftAir, 2000));
            Assert.Equal(AudioPipeData.NotMeasured, Level(record.shLeftAir, 4000));
            Assert.Equal(AudioPipeData.NotMeasured, Level(record.shLeftAir, 3000));
            Assert.Equal(AudioPipeData.NotMeasured, Level(record.shLeftAir, 6000));
            Assert.Equal(-10, Level(record.shLeftAir, 8000));
            Assert.Equal(120, Level(record.shLeftAir, 125));
        }

        [Fact]
        public void SisiPercentIsTruncatedFoldedAndCapped()
        {
            // Right SISI values are stored as pairs of intensity and percent per frequency, where
            // percent is answers*100/increments. 3/7 gives 42.8, truncated to 42. -5/20 gives -25,
            // folded to 25. 25/20 gives 125, capped at 100. Zero increments leaves both slots of
            // 4000 Hz NotMeasured. The channel name "left" shows case is ignored.
            var record = Convert("", "<SISICurve><ID><Channel>Right</Channel></ID><Points>" +
                                     SisiPoint(500, 20, 3, 7) + SisiPoint(1000, 25, -5, 20) + SisiPoint(2000, 30, 25, 20) + SisiPoint(4000, 35, 1, 0) +
                                     "</Points></SISICurve><SISICurve><ID><Channel>left</Channel></ID><Points>" + SisiPoint(1000, 40, 20, 20) + "</Points></SISICurve>");

            Assert.Equal(new short[] {20, 42, 25, 25, 30, 100, AudioPipeData.NotMeasured, AudioPipeData.NotMeasured}, record.shRightSISI);
            Assert.Equal(40, record.shLeftSISI[AudioPipeData.FreqIndexSisi(1000)]);
            Assert.Equal(100, record.shLeftSISI[AudioPipeData.FreqIndexSisi(1000) + 1]);
        }
    }
}
