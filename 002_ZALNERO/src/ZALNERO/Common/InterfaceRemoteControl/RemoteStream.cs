/*
 * Wraps a block of bytes received from the peer as a one-way stream and sends back either how much
 * of it was read or what was written into it. The static WriteObject and ReadObject keep a
 * caller's stream in step with the peer. WriteObject sends the bytes from the current position.
 * ReadObject then applies the reply: a negative length means the peer only read that many bytes,
 * so the local stream just skips ahead. A positive length means the peer wrote that many new
 * bytes, which are copied in.
 */
using System;
using System.IO;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.InterfaceRemoteControl {
	internal class RemoteStream : Stream {
		/// <summary>
		/// Holds the received bytes for reading, or the bytes written for sending back.
		/// </summary>
		private readonly MemoryStream masterStream = new MemoryStream();
		/// <summary>
		/// Counts bytes consumed by Read; once it is non-zero, Write is refused.
		/// </summary>
		private int readBytes;
		private int writtenBytes;

		/// <summary>
		/// Writes the stream contents to the remote stream. Returns the masterData to its original position.
		/// </summary>
		public static void WriteObject(Stream masterData, BinaryWriter writer) {
			// Saved so the caller's stream ends where it started, even after Copy reads it to the
			// end.
			var position = masterData.Position;
			writer.Write((int)(masterData.Length - position));
			IoTools.StreamTools.Copy(masterData, writer.BaseStream);
			masterData.Position = position;
		}

		/// <summary>
		/// Reads data from a stream written by WriteObject
		/// </summary>
		public static void ReadObject(Stream masterData, BinaryReader reader) {
			int length = reader.ReadInt32();
			// A negative length carries a read count, e.g. -40 means the peer consumed 40 bytes,
			// so the stream moves 40 bytes forward without copying.
			if (length < 0) {
				length = -length;
				masterData.Seek(length, SeekOrigin.Current);
			} else {
				IoTools.StreamTools.Copy(reader.BaseStream, masterData, length);
			}
		}

		/// <summary>
		/// The length may arrive with either sign; its absolute value of bytes is buffered, so -5
		/// and 5 both load five bytes.
		/// </summary>
		public RemoteStream(BinaryReader reader) {
			int length = reader.ReadInt32();
			if (length < 0) {
				IoTools.StreamTools.Copy(reader.BaseStream, masterStream, -length);
			} else {
				IoTools.StreamTools.Copy(reader.BaseStream, masterStream, length);
			}
			masterStream.Position = 0;
		}

		public void WriteObject(BinaryWriter writer) {
			// A read stream reports only its negated read count, which lets the peer's ReadObject
			// seek past the consumed bytes.
			if (readBytes > 0) {
				writer.Write(-readBytes);
			} else {
				writer.Write(writtenBytes);
				masterStream.Position = 0;
				IoTools.StreamTools.Copy(masterStream, writer.BaseStream, writtenBytes);
			}
		}

		public override bool CanRead {
			get { return true; }
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override bool CanWrite {
			get { return true; }
		}

		public override void Flush() {
			masterStream.Flush();
		}

		public override long Length {
			get { return masterStream.Length; }
		}

		public override long Position {
			get { return masterStream.Position; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Reading and writing on one instance are exclusive, because WriteObject can report only
		/// one of the two counts.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count) {
			if (writtenBytes > 0) throw new NotSupportedException("Only pure read or write streams are supported.");
			int read = masterStream.Read(buffer, offset, count);
			readBytes += read;
			return read;
		}

		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException();
		}

		public override void SetLength(long value) {
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count) {
			if (readBytes > 0) throw new NotSupportedException("Only pure read or write streams are supported.");
			writtenBytes += count;
			masterStream.Write(buffer, offset, count);
		}
	}
}
