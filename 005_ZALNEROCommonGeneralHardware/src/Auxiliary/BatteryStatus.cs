/*
 * Battery states numbered 0 to 3, then Removed pinned to 5, leaving 4 unnamed.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum BatteryStatus
    {
        Undefined,
        Full,
        Charging,
        Low,
        Removed = 5
    }
}
