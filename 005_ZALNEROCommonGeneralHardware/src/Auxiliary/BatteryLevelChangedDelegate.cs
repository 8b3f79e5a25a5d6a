/*
 * Callback signature carrying a new battery level as an int.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void BatteryLevelChangedDelegate(int level);
}
