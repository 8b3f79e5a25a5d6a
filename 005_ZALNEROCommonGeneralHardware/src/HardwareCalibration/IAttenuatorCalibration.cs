/*
 * Offset, gain and Thd for one attenuator, typed short, float and short.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    public interface IAttenuatorCalibration
    {
        short Offset { get; set; }

        float Gain { get; set; }

        short Thd { get; set; }
    }
}
