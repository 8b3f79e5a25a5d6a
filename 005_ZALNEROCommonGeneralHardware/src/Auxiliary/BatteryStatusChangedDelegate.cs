/*
 * Callback signature that hands a changed BatteryStatus to its subscribers.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void BatteryStatusChangedDelegate(BatteryStatus batteryStatus);
}
