namespace ZALNERO.Common.GeneralHardware.HitRem.Calibration
{
    using ZALNERO.Common.GeneralHardware.Audiometer;

    #region Interfaces

    public delegate void MeasuredReferenceLevelDelegate(double level);
    #endregion

    /// <summary>
    /// Input selects the channel being calibrated, valid from 0 up to InputCount. Offset, Gain and
    /// Thd are the stored correction values for that channel.
    /// </summary>
    public interface IInputCalibration : IMeasurement
    {
        int InputCount { get; }
        int Input { get; set; }
        int InputVoltage { get; }
        int Level { get; set; }
        short Offset { get; set; }
        float Gain { get; set; }
        short Thd { get; set; }
        double FrequencyStep { get; }

        event NewDistorsionMeasurementDelegate NewMeasurement;
        event FftMeasurementDelegate NewFftMeasurement;
        event VuMeterDelegate VuMeterData;
    }

    /// <summary>
    /// CalibrationCurve and Frequencies run in parallel, with one curve value per frequency.
    /// </summary>
    public interface ITubeCalibration : IMeasurement
    {
        double InputLevel{ get; }
        OutputTransducer OutputTransducer { get; set; }
        InputTransducer RefenceTransducer { get; set; }
        InputTransducer MeasuringTransducer { get; set; }
        /// <summary>
        /// Indexed in parallel with Frequencies.
        /// </summary>
        double[] CalibrationCurve { get; }
        int[] Frequencies { get; }

        /// <summary>
        /// True if there is no calibration data for the the current
        /// test and the data is only stored locally.
        /// </summary>
        bool IsLocalData { get; }

        /// <summary>
        /// If there is local data for the current measurement configuration
        /// it's deleted.
        /// </summary>
        void DeleteLocalData();

        /// <summary>
        /// If there is a SD-Card in the System the files stored in it will be deleted.
        /// </summary>
        void DeleteHardwareData();
        

        /// <summary>
        /// If there is local data for the current configuration it's overriden with the
        /// data from the hardware.
        /// </summary>
        void Reload();

        /// <summary>
        /// Data will be saved locally and to the SD-Card if one is existent.
        /// </summary>
        void Save();

        event FrequencyMeasurementDelegate NewMeasurement;
    }

    public interface ILoopCalibration : IMeasurement
    {
        /// <summary>
        /// Input transducer for the calibration.
        /// </summary>
        InputTransducer InputTransducer { get; set; }

        /// <summary>
        /// The calibration value.
        /// Value is given in EEPROM units.
        /// </summary>
        short CalibrationValue { get; set; }
    }

    public interface IMicrophoneCalibration : IMeasurement
    {
        InputTransducer InputTransducer { get; set; }
        int Frequency { get; set; }

        double CalibrationLevel { get; set; }
        event MeasuredReferenceLevelDelegate MeasuredReferenceLevel;
    }

    /// <summary>
    /// PreRecordedData is indexed in parallel with Frequencies.
    /// </summary>
    public interface IPreRecordedDataCalibration : IMeasurement
    {
        int Level { get; set; }
        SignalType SignalType { get; set; }
        InputTransducer InputTransducer { get; set; }
        int[] Frequencies { get; }
        double[] PreRecordedData { get; }

        void DeletePreRecordedData();

        event FrequencyMeasurementDelegate NewSweepMeasurement;
        event FftMeasurementDelegate NewFftMeasurement;
    }

    /// <summary>
    /// Voltage and current each have their own offset/gain pair, which are calibrated
    /// independently.
    /// </summary>
    public interface IBatterySimulatorCalibration : IMeasurement
    {
        double TestVoltage { get; set; }
        double TestImpedance { get; set; }

        short VoltageOffset { get; set; }
        float VoltageGain { get; set; }

        short CurrentOffset { get; set; }
        float CurrentGain { get; set; }

        event BatteryCurrentDelegate BatteryCurrent;
    }

}
