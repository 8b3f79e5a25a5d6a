/*
 * Stand-in for the device link (a USB device in the real product): two endpoints joined in memory.
 * SendCommand on one endpoint runs the other endpoint's receiver for that command on the calling
 * thread, with a copy of the parameter block whose changes go back to the sender, the data sent
 * along, or a stream for the data answered. No transfer may be larger than DataSize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALNERO.Common.StandardCommunication;

namespace Stubs
{
  public class DeviceLink
  {
    public DeviceLink(int dataSize = 512)
    {
      DataSize = dataSize;
      Pc = new Endpoint(this);
      Device = new Endpoint(this);
      Pc.Other = Device;
      Device.Other = Pc;
      Connected = true;
    }

    public Endpoint Pc { get; }
    public Endpoint Device { get; }
    public int DataSize { get; set; }
    public bool Connected { get; private set; }

    /// <summary>
    /// The device is pulled out: the link goes down and the device side raises SurpriseRemoved.
    /// </summary>
    public void SurpriseRemove()
    {
      Connected = false;
      Device.RaiseSurpriseRemoved();
    }

    public class Endpoint : IStandardCommunication
    {
      private readonly DeviceLink link;
      private readonly Dictionary<ushort, CommandReceiver> receivers = new Dictionary<ushort, CommandReceiver>();

      internal Endpoint(DeviceLink link)
      {
        this.link = link;
      }

      internal Endpoint Other { get; set; }

      public void SendCommand(ushort command, ref Parameters parameters)
      {
        SendCommand(command, ref parameters, new byte[0], null);
      }

      public void SendCommand(ushort command, ref Parameters parameters, Stream outputData)
      {
        SendCommand(command, ref parameters, new byte[0], outputData);
      }

      public void SendCommand(ushort command, ref Parameters parameters, Stream inputData, int length)
      {
        var input = new byte[length];
        var read = 0;
        while (read < length)
        {
          var n = inputData.Read(input, read, length - read);
          if (n <= 0) throw new EndOfStreamException();
          read += n;
        }
        SendCommand(command, ref parameters, input, null);
      }

      private void SendCommand(ushort command, ref Parameters parameters, byte[] input, Stream outputData)
      {
        CheckSize(input.Length);
        var copy = parameters.Clone();
        copy.ResetPosition();
        var data = new MemoryStream();
        data.Write(input, 0, input.Length);
        data.Position = 0;
        Other.Receive(command, ref copy, data, input.Length);
        parameters = copy;
        if (outputData != null)
        {
          CheckSize((int) data.Length);
          data.WriteTo(outputData);
        }
      }

      private void Receive(ushort command, ref Parameters parameters, MemoryStream data, int dataLength)
      {
        CommandReceiver receiver;
        if (receivers.TryGetValue(command, out receiver))
        {
          receiver(command, ref parameters, data, dataLength);
          return;
        }
        if (UnknownEvent == null || !UnknownEvent(command, ref parameters, data, dataLength))
        {
          throw new NotSupportedException("No receiver for command 0x" + command.ToString("X"));
        }
      }

      private void CheckSize(int length)
      {
        if (length > link.DataSize)
        {
          throw new IOException("A transfer of " + length + " bytes is larger than the link's " + link.DataSize);
        }
      }

      public void SetEventReceiver(ushort command, CommandReceiver receiver)
      {
        receivers[command] = receiver;
      }

      public void SetEventReceiver(ushort command, EventReceiver receiver)
      {
        receivers[command] = (ushort c, ref Parameters p, Stream d, int l) => receiver(c, p, d, l);
      }

      public UnknownEventReceiver UnknownEvent { get; set; }

      public event SurpriseRemovedDelegate SurpriseRemoved;

      internal void RaiseSurpriseRemoved()
      {
        SurpriseRemoved?.Invoke();
      }

      public bool Connected
      {
        get { return link.Connected; }
      }

      public int DataInSize
      {
        get { return link.DataSize; }
      }

      public int DataOutSize
      {
        get { return link.DataSize; }
      }
    }
  }
}
