/*
 * A measurement that exposes a settable short DacOffset.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    public interface IDacCalibration : IMeasurement
    {
        short DacOffset { get; set; }
    }
}
