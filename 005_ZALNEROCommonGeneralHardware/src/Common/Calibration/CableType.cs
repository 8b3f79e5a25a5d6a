/*
 * Cable kinds stored as a short; not-connected, unsupported and undefined are negative, and 0 is
 * unnamed.
 */
namespace ZALNERO.Common.GeneralHardware.Common.Calibration
{
    public enum CableType : short
    {
        NotConnected = -3,
        Unsupported = -2,
        Undefined = -1,

        Contra = 1,
        Headset = 2
    }
}
