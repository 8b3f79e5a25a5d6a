/*
 * Writes a whole XmlDocument as one length-prefixed string of its outer XML and parses it back
 * into a new document.
 */
using System.IO;
using System.Xml;
using ZALNERO.Common.InterfaceRemoteControl;

namespace InterfaceRemoteControlClient.Serialization
{
  internal class XmlDocumentSerializer : ISerializer
  {
    public int Size
    {
      get { return DynamicCommDefinition.VariableDataLength; }
    }

    public object ReadObject(BinaryReader reader)
    {
      // External DTDs and entities are not fetched because the resolver is null.
      var doc = new XmlDocument {XmlResolver = null};
      var line = reader.ReadString();
      doc.LoadXml(line);
      return doc;
    }

    public void WriteObject(BinaryWriter writer, object value)
    {
      var element = (XmlDocument) value;
      writer.Write(element.OuterXml);
    }
  }
}
