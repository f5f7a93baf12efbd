using System;
using System.Text;

namespace Library {

	/// <summary>
	/// CRC-32 (IEEE 802.3: reflected polynomial 0xEDB88320, initial value and final xor 0xFFFFFFFF),
	/// the checksum that Aes128 puts in front of every plaintext.
	/// </summary>
	public class Crc32 {
		const uint POLYNOMIAL = 0xEDB88320;

		static readonly uint[] mTable = createTable();

		static uint[] createTable() {
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; ++i) {
				uint crc = i;
				for (int bit = 0; bit < 8; ++bit) {
					crc = ((crc & 1) != 0) ? (POLYNOMIAL ^ (crc >> 1)) : (crc >> 1);
				}
				table[i] = crc;
			}
			return table;
		}

		/// <summary>
		/// CRC-32 of the whole array.
		/// </summary>
		public static uint checksum(byte[] data) {
			uint crc = 0xFFFFFFFF;
			for (int i = 0; i < data.Length; ++i) {
				crc = mTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFF;
		}

		/// <summary>
		/// CRC-32 of the data as lowercase hex, left-padded with '0' to length characters, in ASCII.
		/// Like Misc.hashByteToString, padding never shortens, so a length under 8 gives the 8 digits.
		/// </summary>
		public static byte[] checksumBytes(byte[] data, int length) {
			string hex = checksum(data).ToString("x").PadLeft(length, '0');
			return Encoding.ASCII.GetBytes(hex);
		}
	}
}
