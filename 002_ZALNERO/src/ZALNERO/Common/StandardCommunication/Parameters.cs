/*
 * The fixed parameter block that goes with every command on the link: ParameterNumber 32-bit
 * slots, read and written from a position as little-endian values. A command's reply comes back
 * in the same block.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ZALNERO.Common.StandardCommunication
{
  public class Parameters
  {
    public const int ParameterNumber = 8;

    private readonly byte[] block = new byte[ParameterNumber * 4];

    public int Position { get; set; }

    /// <summary>
    /// A copy of the whole block as bytes; changes to it reach the block only through CopyFrom.
    /// </summary>
    public byte[] Parameters8
    {
      get { return (byte[]) block.Clone(); }
    }

    public void ResetPosition()
    {
      Position = 0;
    }

    public void Clear()
    {
      Array.Clear(block, 0, block.Length);
      Position = 0;
    }

    public void Write(int value)
    {
      Array.Copy(BitConverter.GetBytes(value), 0, block, Position, 4);
      Position += 4;
    }

    public void Write(byte value)
    {
      block[Position++] = value;
    }

    public T Read<T>() where T : struct
    {
      var size = Marshal.SizeOf(typeof (T));
      var handle = GCHandle.Alloc(block, GCHandleType.Pinned);
      try
      {
        var value = (T) Marshal.PtrToStructure(handle.AddrOfPinnedObject() + Position, typeof (T));
        Position += size;
        return value;
      }
      finally
      {
        handle.Free();
      }
    }

    public int ReadInt32()
    {
      return Read<int>();
    }

    public Parameters Clone()
    {
      var copy = new Parameters();
      copy.CopyFrom(this);
      return copy;
    }

    public void CopyFrom(Parameters source)
    {
      Array.Copy(source.block, block, block.Length);
      Position = source.Position;
    }

    /// <summary>
    /// Copies the bytes of data from offset on into the block, as many as fit.
    /// </summary>
    public void CopyFrom(byte[] data, int offset)
    {
      Array.Copy(data, offset, block, 0, Math.Min(data.Length - offset, block.Length));
    }

    /// <summary>
    /// The block from the current position on, as a stream to read values from.
    /// </summary>
    public Stream CreateReadStream()
    {
      return new MemoryStream(block, Position, block.Length - Position, false);
    }
  }
}
