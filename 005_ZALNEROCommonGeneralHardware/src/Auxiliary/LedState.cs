/*
 * LED states 0, 1 and 2, used by the ILedControl diode setters.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum LedState
    {
        LedOff = 0x00,
        LedOn = 0x01,
        LedFlash = 0x02,
    }
}
