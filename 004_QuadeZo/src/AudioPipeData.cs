/*
 * The fixed record that QuadeZo sends to the pipe server for one result file.
 *
 * Tone arrays (shLeftAir, shRightAir, shLeftBone, shRightBone, shLeftMCL, shRightMCL, shLeftUCL,
 * shRightUCL) have 1 + 2 * 11 slots: slot 0 is the masking flag (1 when any point of the curve was
 * masked, else 0), then a stimulus/masking level pair for each of the audiometric frequencies
 * 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000 and 8000 Hz, in that order.
 * SISI arrays (shLeftSISI, shRightSISI) have an intensity/percent pair for each of the SISI
 * frequencies 500, 1000, 2000 and 4000 Hz.
 * Levels are whole dB HL from -10 to 120, the range an audiometer gives. A slot that holds no
 * measurement is NotMeasured (-32768), so that 0 dB is a real level.
 * getBytes gives the arrays in the order above, tone arrays first, then shLeftSISI and
 * shRightSISI, each slot an Int16 in little-endian order: 8 * 23 + 2 * 8 slots, 400 bytes.
 */
using System;

namespace QuadeZo
{
    public class AudioPipeData
    {
        public const Int16 NotMeasured = Int16.MinValue;
        public const int MinDb = -10;
        public const int MaxDb = 120;
        public static readonly int[] Frequencies = {125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000};
        public static readonly int[] SisiFrequencies = {500, 1000, 2000, 4000};
        public static readonly int ToneLength = 1 + 2 * Frequencies.Length;
        public static readonly int SisiLength = 2 * SisiFrequencies.Length;

        public Int16[] shLeftAir = NewTone();
        public Int16[] shRightAir = NewTone();
        public Int16[] shLeftBone = NewTone();
        public Int16[] shRightBone = NewTone();
        public Int16[] shLeftMCL = NewTone();
        public Int16[] shRightMCL = NewTone();
        public Int16[] shLeftUCL = NewTone();
        public Int16[] shRightUCL = NewTone();
        public Int16[] shLeftSISI = NewSlots(SisiLength);
        public Int16[] shRightSISI = NewSlots(SisiLength);

        private static Int16[] NewTone()
        {
            Int16[] slots = NewSlots(ToneLength);
            slots[0] = 0;
            return slots;
        }

        private static Int16[] NewSlots(int length)
        {
            Int16[] slots = new Int16[length];
            for (int i = 0; i < length; i++)
                slots[i] = NotMeasured;
            return slots;
        }

        /// <summary>
        /// The slot of the stimulus level for a frequency in a tone array, or -1 when it has none.
        /// </summary>
        public static int FreqIndex(int frequency)
        {
            int i = Array.IndexOf(Frequencies, frequency);
            return i == -1 ? -1 : 1 + 2 * i;
        }

        /// <summary>
        /// The slot of the intensity for a frequency in a SISI array, or -1 when it has none.
        /// </summary>
        public static int FreqIndexSisi(int frequency)
        {
            int i = Array.IndexOf(SisiFrequencies, frequency);
            return i == -1 ? -1 : 2 * i;
        }

        public static bool ValidDb(int level)
        {
            return level >= MinDb && level <= MaxDb;
        }

        /// <summary>
        /// The arrays in the order the record is sent, as getBytes writes them.
        /// </summary>
        public Int16[][] Arrays
        {
            get
            {
                return new[] {shLeftAir, shRightAir, shLeftBone, shRightBone, shLeftMCL, shRightMCL,
                    shLeftUCL, shRightUCL, shLeftSISI, shRightSISI};
            }
        }

        public static byte[] getBytes(AudioPipeData data)
        {
            byte[] bytes = new byte[(8 * ToneLength + 2 * SisiLength) * 2];
            int offset = 0;
            foreach (Int16[] array in data.Arrays)
            {
                foreach (Int16 slot in array)
                {
                    bytes[offset++] = (byte)slot;
                    bytes[offset++] = (byte)(slot >> 8);
                }
            }
            return bytes;
        }
    }
}
