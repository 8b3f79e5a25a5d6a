/*
 * Copies bytes between streams through a 256-byte buffer, either until the input ends or up to a
 * byte count. For example, 600 bytes go over as 256, 256 and 88.
 */
using System.IO;

namespace ZALNERO.Common.IoTools {
	internal static class StreamTools {
		public static void Copy(Stream input, Stream output) {
			var buffer = new byte[256];
			int length;
			while ((length = input.Read(buffer, 0, 256)) > 0) {
				output.Write(buffer, 0, length);
			}
		}

		public static void Copy(Stream input, Stream output, int length) {
			var buffer = new byte[256];
			while (length > 0) {
				int read;
				if (length < 256) {
					read = input.Read(buffer, 0, length);
				} else {
					read = input.Read(buffer, 0, 256);
				}
				// An input that ends early stops the copy, so fewer than length bytes may arrive
				// without an error.
				if (read <= 0) break;
				length -= read;
				output.Write(buffer, 0, read);
			}
		}
	}
}
