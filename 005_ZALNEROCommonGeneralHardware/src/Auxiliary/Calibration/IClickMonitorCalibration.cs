/*
 * Calibrates a click monitor for the SignalType in this namespace: CalculateGain produces Gain,
 * and two events report the microphone result or an out-of-range gain with its limit.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary.Calibration
{
    public interface IClickMonitorCalibration : IMeasurement
    {
        SignalType Signal { get; set; }
        double CalibrationValue { get; set; }
        double CalibrationLevel { get; }

        void CalculateGain();
        double Gain { get; }

        event MichrophoneResultDelegate ProbeMichrophoneResult;
        event MichrophoneRangeDelegate ProbeMichrophoneGainOutOfRange;
    }
}
