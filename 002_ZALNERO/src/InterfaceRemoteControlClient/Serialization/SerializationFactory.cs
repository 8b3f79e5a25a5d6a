/*
 * Maps each type that needs custom serialization (Guid, Version, XmlDocument and XmlElement) to a
 * single serializer instance shared by all lookups.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace InterfaceRemoteControlClient.Serialization
{
  internal class SerializationFactory
  {
    private readonly Dictionary<Type, ISerializer> serializers = new Dictionary<Type, ISerializer>();

    public SerializationFactory()
    {
      serializers.Add(typeof (Guid), new GuidSerializer());
      serializers.Add(typeof (Version), new VersionSerializer());
      serializers.Add(typeof (XmlDocument), new XmlDocumentSerializer());
      serializers.Add(typeof (XmlElement), new XmlElementSerializer());
    }

    internal ISerializer GetSerializer(Type type)
    {
      // Throws KeyNotFoundException for any other type; HasSerializer tells beforehand whether
      // this lookup succeeds.
      return serializers[type];
    }

    internal bool HasSerializer(Type type)
    {
      return serializers.ContainsKey(type);
    }
  }
}
