/*
 * Calibrates one selectable input at a time: Input picks it, Level, Offset and Gain adjust it, and
 * VuMeterData reports readings.
 */
namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    public interface IInputCalibration : IMeasurement
    {
        int InputCount { get; }
        int Input { get; set; }
        int InputVoltage { get; }
        int Level { get; set; }
        short Offset { get; set; }
        float Gain { get; set; }
        event VuMeterDelegate VuMeterData;
    }
}
