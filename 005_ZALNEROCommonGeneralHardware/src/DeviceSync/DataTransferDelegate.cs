/*
 * Parameterless callback used by IDeviceSync.DataTransferEvent.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public delegate void DataTransferDelegate ();
}
