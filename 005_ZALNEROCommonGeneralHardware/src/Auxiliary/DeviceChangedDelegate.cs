/*
 * Callback signature passing the name of the device that was selected.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void DeviceChangedDelegate(string deivceName);
}
