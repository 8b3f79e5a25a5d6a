/*
 * Impedance calibration and probe test contracts. IPressureCalibration takes a target pressure and
 * streams readings through PressureLevel. IPressureTest and IVolumeTest report their outcome
 * through Failure, PartlySuccess or Success with an int reason, and also send data arrays and
 * seal-check notices.
 */
namespace ZALNERO.Common.GeneralHardware.Impedance.Calibration
{
    #region Interfaces

    #region IPressureCalibration

    public delegate void PressureCalibrationPressureLevelDelegate(double pressureLevel);

    public interface IPressureCalibration : IMeasurement
    {
        double TargetPressureLevel { get; set; }

        event PressureCalibrationPressureLevelDelegate PressureLevel;
    }

    #endregion


    #region IProbeTest

    /// <summary>
    /// TestOkDelagate serves all three outcome events. TestPressureLevelDelegate carries no
    /// argument, so ProbeSealCheck subscribers learn only that the check occurred.
    /// </summary>
    public delegate void TestRecordDelagate(double[] data);
    public delegate void TestBoolDelagate(bool value);
    public delegate void TestOkDelagate(int reason);
    public delegate void TestPressureLevelDelegate();

    public interface IPressureTest : IMeasurement
    {
        /// <summary>
        /// Enable of disable double speaker mode.
        /// </summary>
        bool HighFrequencyOnly { get; set; }

        event TestOkDelagate Failure;
        event TestOkDelagate PartlySuccess;
        event TestOkDelagate Success;
        event TestRecordDelagate NewMeasurement;
        event TestPressureLevelDelegate ProbeSealCheck;
    }

    /// <summary>
    /// Same members as IPressureTest plus MicrophoneBlocked, which passes a bool.
    /// </summary>
    public interface IVolumeTest : IMeasurement
    {
        /// <summary>
        /// Enable of disable double speaker mode.
        /// </summary>
        bool HighFrequencyOnly { get; set; }

        event TestOkDelagate Failure;
        event TestOkDelagate PartlySuccess;
        event TestOkDelagate Success;
        event TestRecordDelagate NewMeasurement;
        event TestBoolDelagate MicrophoneBlocked;
        event TestPressureLevelDelegate ProbeSealCheck;
    }

    #endregion

    #endregion
}
