/*
 * Bluetooth modes with explicit values; NoChange is 4 although it is listed first.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum BluetoothStatus
    {
        NoChange = 4,
        PC = 0,
        Printer = 1,
        Off = 2,
        Remote = 3,
    }
}
