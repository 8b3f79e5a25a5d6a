/*
 * A measurement with a Level plus offset, gain and Thd, typed int, short, float and short.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    public interface IMonitorCalibration : IMeasurement
    {
        int Level { get; set; }

        short Offset { get; set; }

        float Gain { get; set; }

        short Thd { get; set; }
    }
}
