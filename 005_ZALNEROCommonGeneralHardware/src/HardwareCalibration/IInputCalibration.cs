/*
 * Sets one input's offset, gain and Thd in one call, with gain as a double.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    public interface IInputCalibration
    {
        void SetHardwareCalibration(short offset, double gain, short thd);
    }
}
