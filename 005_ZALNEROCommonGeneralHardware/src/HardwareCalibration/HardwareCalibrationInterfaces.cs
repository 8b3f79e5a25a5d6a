/*
 * Calibration contracts for audiometer outputs and talkback. IOutputAttenuator exposes output,
 * signal, frequency and level settings and raises SoundChange, while the IMeasurement-based
 * calibrations carry Offset, Gain and Thd values. TestSignal and MeasurementType give their
 * stimulus choices and numeric codes.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    using ZALNERO.Common.GeneralHardware.Audiometer;

    public interface IOutputAttenuator
    {
        DirectOutputTransducer Output { get; set; }
        TestSignal Signal { get; set; }
        int Frequency { get; set; }
        double AttenuatorLevel { get; set; }
        double CalibrationLevel { get; set; }
        bool ExtentedRange { get; set; }
        bool ToneSwitch { get; set; }
        bool Pulse { get; set; }
        event SoundChangeDelegate SoundChange;
    }

    public interface IOutputCalibration : IMeasurement
    {
        int ChannelCount { get; }
        int Channel { get; set; }
        int Level { get; set; }
        short Offset { get; set; }
        float Gain { get; set; }
        short Thd { get; set; }
    }

    public interface ITalkBackCalibration : IMeasurement
    {
        int Level { get; set; }
        short Offset { get; set; }
        float Gain { get; set; }
        short Thd { get; set; }
        event VuMeterDelegate VuMeterData;
    }
    
    /// <summary>
    /// Values 0 to 5 equal the HitRem SignalType codes Off through SpeechNoise, and Input1 to
    /// Input4 continue at 6 to 9.
    /// </summary>
    public enum TestSignal
    {
        Off = 0,
        Tone = 1,
        Warble = 2,
        NBN = 3,
        WN = 4,
        SN = 5,
        Input1 = 6,
        Input2 = 7,
        Input3 = 8,
        Input4 = 9
    }

    /// <summary>
    /// Each code has 0x40000000 set, as do the calibration codes in the HitRem and impedance
    /// MeasurementType enums.
    /// </summary>
    public enum MeasurementType
    {
        DacCalibration = 0x40000001,
        OutputCalibration = 0x40000002,
        MonitorCalibration = 0x40000003,
        TalkbackCalibration = 0x40000004,
        DirectOutputTest = 0x40000005,
        DirectTest = 0x40000006,
        ClickMonitorCalibration = 0x40000007
    }
}
