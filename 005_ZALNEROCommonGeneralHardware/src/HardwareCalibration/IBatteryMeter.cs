/*
 * A single Program call for the battery meter, taking no arguments.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    public interface IBatteryMeter
    {
        void Program();
    }
}
