/*
 * Writes an XmlElement as its outer XML in one length-prefixed string, and reads it back as the
 * root element of a new document.
 */
using System.IO;
using System.Xml;
using ZALNERO.Common.InterfaceRemoteControl;

namespace InterfaceRemoteControlClient.Serialization
{
  internal class XmlElementSerializer : ISerializer
  {
    public int Size
    {
      get { return DynamicCommDefinition.VariableDataLength; }
    }

    public object ReadObject(BinaryReader reader)
    {
      // With a null resolver, external DTDs and entities are not fetched while loading.
      var doc = new XmlDocument {XmlResolver = null};
      var line = reader.ReadString();
      doc.LoadXml(line);
      return doc.DocumentElement;
    }

    public void WriteObject(BinaryWriter writer, object value)
    {
      var element = (XmlElement) value;
      writer.Write(element.OuterXml);
    }
  }
}
