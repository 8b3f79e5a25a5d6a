/*
 * Small helpers for reading and building XML documents.
 */
using System.IO;
using System.Xml;

namespace ZALNERO.Common.XmlTools
{
  public static class XmlHelper
  {
    public static XmlDocument Load(Stream data)
    {
      // With a null XmlResolver, Load does not fetch any external DTDs or entities that the data
      // refers to.
      var dom = new XmlDocument {XmlResolver = null};
      dom.Load(data);
      return dom;
    }

    /// <summary>
    /// No match gives null, and a match that is not an element, such as an attribute, throws
    /// InvalidCastException.
    /// </summary>
    public static XmlElement SelectSingleNode(XmlElement parent, string xpath)
    {
      return (XmlElement) parent.SelectSingleNode(xpath);
    }

    public static XmlDocument CreateDocument(string rootName)
    {
      var dom = new XmlDocument();
      dom.AppendChild(dom.CreateElement(rootName));
      return dom;
    }

    public static XmlElement AddElement(XmlElement parent, string name)
    {
      // AppendChild returns the node it appended, so the new element comes back and can take
      // children of its own.
      return (XmlElement) parent.AppendChild(parent.OwnerDocument.CreateElement(name));
    }

    public static void AddAttribute(XmlElement element, string name, string value)
    {
      element.SetAttribute(name, value);
    }
  }
}
