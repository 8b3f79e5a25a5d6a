/*
 * Root object on the device side: it hands out interfaces by type and switches the PC control
 * mode.
 */
namespace ZALNERO.Common.InterfaceRemoteControl
{
  public interface IMasterInterface
  {
    T GetInterface<T>();
    bool SetPcControlledMode(PcControlMode mode);
  }

  public enum PcControlMode
  {
    None,
    CompleteControl,
    MonitorMode
  }
}
