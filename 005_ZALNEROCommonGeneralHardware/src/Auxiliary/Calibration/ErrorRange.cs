/*
 * Three range results numbered 1 to 3; the default value 0 has no name.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary.Calibration
{
    public enum ErrorRange
    {
        ToLow = 1,
        InRange = 2,
        ToHigh = 3,
    }
}
