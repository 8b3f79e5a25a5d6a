/*
 * Joins a client (PC side) and a server (device side) over the stand-in link, reads a device
 * battery through the client and gets its level changes as events.
 */
using System;
using Stubs;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.InterfaceRemoteControl;
using PcControlMode = ZALNERO.Common.InterfaceRemoteControl.PcControlMode;

namespace RemoteControlExample
{
  public static class Program
  {
    public static void Main()
    {
      var link = new DeviceLink();

      var battery = new Battery();
      // Both sides must list the same available types, because the method ids hard-coded in
      // Proxies.cs hold only when IBatteryIndicator is the only one.
      var deviceControl = new RemoteControl(link.Device, typeof (IBatteryIndicator));
      var server = new InterfaceCommServer(deviceControl);
      // Server has to be set before any subscription arrives, since CreateEventHandler builds it
      // into each forwarding delegate as a constant.
      deviceControl.Server = server;
      server.SetRootObject(new Device(battery));

      var pcControl = new RemoteControl(link.Pc, typeof (IBatteryIndicator));
      var client = new InterfaceCommClient(pcControl);
      // CreateRemoteObject passes Client to every proxy it makes, so Client has to be set before
      // the first remote object is created.
      pcControl.Client = client;

      server.Connected();
      client.Connected();
      Console.WriteLine("Client: connected");

      var root = client.GetRootObject();
      Console.WriteLine("Client: got the root object");
      Console.WriteLine("Client: SetPcControlledMode(CompleteControl) returned " + root.SetPcControlledMode(PcControlMode.CompleteControl));

      var remoteBattery = root.GetInterface<IBatteryIndicator>();
      Console.WriteLine("Client: battery level " + remoteBattery.Level + ", status " + remoteBattery.Status);

      remoteBattery.BatteryLevelChanged += level => Console.WriteLine("Client: battery level changed to " + level);
      Console.WriteLine("Client: subscribed BatteryLevelChanged");

      battery.SetLevel(42);
    }
  }

  public class Device : IMasterInterface
  {
    private readonly Battery battery;

    public Device(Battery battery)
    {
      this.battery = battery;
    }

    /// <summary>
    /// The cast goes through object because C# rejects a direct cast to an unconstrained T.
    /// GetInterface&lt;IBatteryIndicator&gt;() gives the battery, and any type that Battery does
    /// not implement throws InvalidCastException.
    /// </summary>
    public T GetInterface<T>()
    {
      return (T) (object) battery;
    }

    /// <summary>
    /// Every mode is accepted and only logged, and the result is true each time.
    /// </summary>
    public bool SetPcControlledMode(PcControlMode mode)
    {
      Console.WriteLine("Device: PC control mode " + mode);
      return true;
    }
  }

  public class Battery : IBatteryIndicator
  {
    public int Level { get; private set; } = 80;
    public BatteryStatus Status { get; private set; } = BatteryStatus.Full;

    public event BatteryStatusChangedDelegate BatteryStatusChanged;
    public event BatteryLevelChangedDelegate BatteryLevelChanged;

    /// <summary>
    /// The level is not range-checked, and Level is set before the event fires, so a handler that
    /// reads Level sees the new value.
    /// </summary>
    public void SetLevel(int level)
    {
      Console.WriteLine("Device: battery level set to " + level);
      Level = level;
      BatteryLevelChanged?.Invoke(level);
    }
  }
}
