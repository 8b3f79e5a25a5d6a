/*
 * Supplies the minimum and maximum norm bounds for probe microphone gain as doubles.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary.Calibration
{
    public interface ICalibrationNorms
    {
        double GetProbeMicrophoneGainNormMin();
        double GetProbeMicrophoneGainNormMax();
    }
}
