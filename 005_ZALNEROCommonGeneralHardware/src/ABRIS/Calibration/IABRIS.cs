using System.Collections.Generic;

namespace ZALNERO.Common.GeneralHardware.ABRIS.Calibration
{
    public interface IAbrisSetup
    {
        IEnumerable<OutputTransducer> SupportedOutputs { get; }
        /// <summary>
        /// Indexed by the ABRIS OutputTransducer, the one visible from this namespace.
        /// </summary>
        TransducerType this[OutputTransducer output] { get; }
        void SetDefaultCalibrations(OutputTransducer outputTransducer);
        void Apply(OutputTransducer outputTransducer);
    }

    public interface IAbrisStandard
    {
        IList<int> GetFrequencies(OutputTransducer outputTransducer, TransducerType transducerType, SignalType signalType);
        /// <summary>
        /// Argument order differs from GetFrequencies: transducer type comes first here, output
        /// first there. The two are different enum types, so a swapped call does not compile.
        /// </summary>
        double GetDefaultCalibrationLevel(TransducerType transducerType, OutputTransducer outputTransducer, SignalType signalType, int frequency);
        IEnumerable<CalibrationInfo> GetCalibrationInfos(TransducerType transducerType, OutputTransducer outputTransducer);
    }

    public delegate void NewImpedanceMeasuredDelegate(double r1, double r2, double r3);

	/// <summary>
	/// A measurement for determining the calibration of the transducer.
	/// </summary>
    public interface ITransducerCalibration : IMeasurement
    {
		/// <summary>
		/// Which transducer should be used in the measurement
		/// </summary>
        OutputTransducer Output { get; set; }
		/// <summary>
		/// Which signal should be used
		/// </summary>
        SignalType Signal { get; set; }
		/// <summary>
		/// Which frequency should be used (enabled for toneburst)
		/// </summary>
        int Frequency { get; set; }
		/// <summary>
		/// What noise floor is expected for this channel. 
		/// </summary>
		/// <remarks>In standard calibration this level is usually 61 dB SPL for all transducers (exept the ABR Insert 
		/// для which the level is 74 dB LHL). This level can (in exceptional cases) be regulated so as to compensate for the 
		/// increased calibration level. This setting should be accessable via the hardware dialogue as a personalized setting</remarks>
        double CalibrationLevel{ get; set; }


        /// <summary>
        /// Output and Signal above resolve to the ABRIS enums, not the Audiometer ones of the same
        /// names, because of the enclosing namespace.
        /// </summary>
        void UpdateConfiguration();
        double CalibrationValue { get; set; }
        double MinCalibrationValue { get; }
        double MaxCalibrationValue { get; }


        
    }

	/// <summary>
	/// A measurment for inspecting the electrode impedance.
	/// </summary>
    public interface IElectrodeImpedanceTest : IMeasurement
    {
        event NewImpedanceMeasuredDelegate NewImpedanceMeasured;
    }
}
