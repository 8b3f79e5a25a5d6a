/*
 * Exposes the battery Level and Status, with one change event for each that carries the new value.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IBatteryIndicator
    {
        int Level { get; }
        BatteryStatus Status { get; }

        event BatteryStatusChangedDelegate BatteryStatusChanged;
        event BatteryLevelChangedDelegate BatteryLevelChanged;
    }
}
