/*
 * Writes a Guid as its 16-byte array form and rebuilds it from exactly 16 bytes read back.
 */
using System;
using System.IO;

namespace InterfaceRemoteControlClient.Serialization
{
  internal class GuidSerializer : ISerializer
  {
    private const int size = 16;

    public int Size
    {
      get { return size; }
    }

    public object ReadObject(BinaryReader reader)
    {
      return new Guid(reader.ReadBytes(size));
    }

    public void WriteObject(BinaryWriter writer, object value)
    {
      writer.Write(((Guid) value).ToByteArray());
    }
  }
}
