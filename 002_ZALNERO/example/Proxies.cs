/*
 * Client-side proxies in the style of RemoteIInternalControl: each member forwards to CallMethod
 * with the object id and a fixed method id. The ids are the ones that both sides give when
 * IBatteryIndicator is the only available type and no known ids are loaded: IMasterInterface's
 * methods get 2 and 3, IBatteryIndicator's members 100 on, an event's add_ method with the add
 * bit (0x40000000) and its remove_ method with the remove bit (0x20000000).
 */
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.InterfaceRemoteControl;
using PcControlMode = ZALNERO.Common.InterfaceRemoteControl.PcControlMode;

namespace RemoteControlExample
{
  public class RemoteIMasterInterface : IMasterInterface
  {
    private readonly InterfaceCommClient commClient;
    private readonly int id;

    public RemoteIMasterInterface(InterfaceCommClient commClient, int id)
    {
      this.commClient = commClient;
      this.id = id;
    }

    public T GetInterface<T>()
    {
      return commClient.CallMethod<T>(id, 2);
    }

    public bool SetPcControlledMode(PcControlMode mode)
    {
      return commClient.CallMethod<bool>(id, 3, new object[] {mode});
    }
  }

  public class RemoteIBatteryIndicator : IBatteryIndicator
  {
    private const int AddMask = 0x40000000;
    private const int RemoveMask = 0x20000000;
    private readonly InterfaceCommClient commClient;
    private readonly int id;

    public RemoteIBatteryIndicator(InterfaceCommClient commClient, int id)
    {
      this.commClient = commClient;
      this.id = id;
    }

    public int Level
    {
      get { return commClient.CallMethod<int>(id, 100); }
    }

    public BatteryStatus Status
    {
      get { return commClient.CallMethod<BatteryStatus>(id, 101); }
    }

    public event BatteryStatusChangedDelegate BatteryStatusChanged
    {
      add { commClient.CallMethod(id, 102 | AddMask, new object[] {value}); }
      remove { commClient.CallMethod(id, 102 | RemoveMask, new object[] {value}); }
    }

    public event BatteryLevelChangedDelegate BatteryLevelChanged
    {
      add { commClient.CallMethod(id, 103 | AddMask, new object[] {value}); }
      remove { commClient.CallMethod(id, 103 | RemoveMask, new object[] {value}); }
    }
  }
}
