/*
 * Declares direct control of two outputs, each with a settable output, attenuator and calibration
 * level, extended range, mute and a reset, and the calibration measurement that selects an output,
 * signal, frequency and filter and reports a calibration value together with its minimum and
 * maximum.
 */
using System.Collections.Generic;
namespace ZALNERO.Common.GeneralHardware.Audiometer
{
    public interface IDirectOutput
    {
        OutputTransducer Output { get; set; }
        double AttenuatorLevel { get; set; }
        double CalibrationLevel { get; set; }
        bool ExtentedRange { get; set; }
        bool Mute { get; set; }
        void Reset();
    }

	public interface IDirectControl : IMeasurement
    {
		IDirectOutput Output1 { get; }
		IDirectOutput Output2 { get; }
        /// <summary>
        /// Settable callback of RequestDataDelegate type, which is handed a raw byte array.
        /// </summary>
        RequestDataDelegate RequestData { get; set; }
    }

    namespace Calibration
    {
        /// <summary>
        /// The low word gives the speaker count (1 for single, 2 for dual) and the high word the
        /// angle (0, 1, 2 for 0, 45, 90 degrees); for example Dual90Degrees is 0x00020002.
        /// </summary>
        public enum FreeFieldConfiguration
        {
            Undefined       = 0,
            Dual45Degrees   = 0x00010002,
            Dual90Degrees   = 0x00020002,
            Single0Degrees  = 0x00000001,
            Single45Degrees = 0x00010001,
            Single90Degrees = 0x00020001,
        }

        public interface IAudiometerCalibration : IMeasurement
        {
            OutputTransducer Output { get; set; }
            SignalType Signal { get; set; }
            int Frequency { get; set; }
            FilterType Filter { get; set; }
            double CalibrationLevel{ get; set;}
            CalibrationInfo CalibrationInfo { get; }

            IAudiometerStandard Standard { get; }

            void UpdateConfiguration();
            double CalibrationValue { get; set; }
            double MinCalibrationValue { get; }
            double MaxCalibrationValue { get; }
            IEnumerable<OutputTransducer> SupportedOutputs { get; }
        }
    }
}
