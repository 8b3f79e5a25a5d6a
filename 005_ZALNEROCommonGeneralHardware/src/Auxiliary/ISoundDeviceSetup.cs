/*
 * Selects the monitor and talk-forward devices by name, each with its own change event carrying
 * the new name.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface ISoundDeviceSetup
    {
        string MonitorDevice { get; set; }
        string TalkForwardDevice { get; set; }

        event DeviceChangedDelegate MonitorDeviceChanged;
        event DeviceChangedDelegate TalkForwardDeviceChanged;
    }
}
