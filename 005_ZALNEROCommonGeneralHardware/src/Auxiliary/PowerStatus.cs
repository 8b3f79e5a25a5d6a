/*
 * Power sources; Undefined is 0, which is the default value.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum PowerStatus
    {
        Undefined,
        PowerCord,
        Battery,
        Usb
    }
}
