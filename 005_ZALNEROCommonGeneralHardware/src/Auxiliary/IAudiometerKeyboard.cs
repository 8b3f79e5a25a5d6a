/*
 * Raises KeyDown and KeyUp with a Key value and offers a Calibrate call.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IAudiometerKeyboard
    {
        event KeyChangeEvent KeyDown;
        event KeyChangeEvent KeyUp;

        void Calibrate();
    }
}
