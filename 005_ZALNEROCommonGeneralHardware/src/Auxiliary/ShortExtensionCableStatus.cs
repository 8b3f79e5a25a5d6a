/*
 * Extension cable state stored as a short: 0 is off, 1 is on.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum ShortExtensionCableStatus : short
    {
        CableOff = 0,
        CableOn = 1
    }
}
