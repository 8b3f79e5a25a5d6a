/*
 * Converts one value to and from binary form and reports its Size.
 */
using System.IO;

namespace InterfaceRemoteControlClient.Serialization
{
  internal interface ISerializer
  {
    int Size { get; }
    object ReadObject(BinaryReader reader);
    void WriteObject(BinaryWriter writer, object value);
  }
}
