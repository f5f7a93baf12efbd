using System;

using Ionic.Zlib;

namespace Library {

	/// <summary>
	/// Inflates server replies marked "Compressed" in X-BINARY-STATUS.
	/// </summary>
	public class Deflate {

		/// <summary>
		/// Data that starts with 0x78 (the zlib header byte for a 32K window) is read as a zlib stream,
		/// anything else as raw DEFLATE.
		/// </summary>
		public static byte[] decompress(byte[] data) {
			if (data.Length > 0 && data[0] == 0x78) {
				return ZlibStream.UncompressBuffer(data);
			}
			return DeflateStream.UncompressBuffer(data);
		}
	}
}
