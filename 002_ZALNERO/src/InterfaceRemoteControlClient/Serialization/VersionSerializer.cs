/*
 * Writes a Version as four 32-bit ints (major, minor, build, revision), with four -1 values
 * standing for null.
 */
using System;
using System.IO;

namespace InterfaceRemoteControlClient.Serialization
{
  class VersionSerializer : ISerializer
  {
    public int Size
    {
      get
      {
        return 16;
      }
    }

    public object ReadObject(BinaryReader reader)
    {
      var majorVer = reader.ReadInt32();
      var minorVer = reader.ReadInt32();
      var build = reader.ReadInt32();
      var rev = reader.ReadInt32();
      // Parts read as -1 select a shorter constructor. For example, Version(1, 2), whose Build and
      // Revision are -1, travels as 1, 2, -1, -1 and comes back as Version(1, 2).
      if (majorVer == -1 || minorVer == -1)
      {
        return null;
      }
      if (build == -1)
      {
        return new Version(majorVer, minorVer);
      }
      if (rev == -1)
      {
        return new Version(majorVer, minorVer, build);
      }
      return new Version(majorVer, minorVer, build, rev);
    }

    public void WriteObject(BinaryWriter writer, object value)
    {
      if (value == null)
      {
        var n = -1;
        writer.Write(n);
        writer.Write(n);
        writer.Write(n);
        writer.Write(n);
        return;
      }
      writer.Write(((Version)value).Major);
      writer.Write(((Version)value).Minor);
      writer.Write(((Version)value).Build);
      writer.Write(((Version)value).Revision);
    }
  }
}
