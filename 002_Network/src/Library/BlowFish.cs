using System;
using System.Security.Cryptography;
using System.Text;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Library {

	/// <summary>
	/// Blowfish in CBC mode, laid out like Aes128: a fresh random IV per message, written in front of
	/// the ciphertext, and PKCS#5 padding (always added). Misc builds a new object for each call, so
	/// decryption takes the IV from the first 8 bytes of its input.
	/// </summary>
	public class BlowFish {
		const int BLOCK_SIZE = 8;

		byte[] mKey;
		byte[] mIV;

		public BlowFish(string key) : this(Encoding.UTF8.GetBytes(key)) {
		}

		public BlowFish(byte[] key) {
			mKey = key;
			mIV = new byte[BLOCK_SIZE];
			RandomNumberGenerator.Fill(mIV);
		}

		/// <summary>
		/// Returns IV(8) followed by the CBC ciphertext of the padded data.
		/// </summary>
		public byte[] Encrypt_CBC(byte[] data) {
			RandomNumberGenerator.Fill(mIV);
			byte[] encrypted = process(true, mIV, data, 0, data.Length);

			byte[] ret = new byte[mIV.Length + encrypted.Length];
			System.Buffer.BlockCopy(mIV, 0, ret, 0, mIV.Length);
			System.Buffer.BlockCopy(encrypted, 0, ret, mIV.Length, encrypted.Length);
			return ret;
		}

		/// <summary>
		/// Reads the IV from the first 8 bytes, decrypts the rest and removes the padding.
		/// </summary>
		public byte[] Decrypt_CBC(byte[] data) {
			if (data.Length < BLOCK_SIZE * 2 || data.Length % BLOCK_SIZE != 0) {
				throw new ArgumentException("blowfish data length " + data.Length + " is not IV plus whole blocks.");
			}
			System.Buffer.BlockCopy(data, 0, mIV, 0, BLOCK_SIZE);
			return process(false, mIV, data, BLOCK_SIZE, data.Length - BLOCK_SIZE);
		}

		byte[] process(bool forEncryption, byte[] iv, byte[] data, int offset, int length) {
			PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
			cipher.Init(forEncryption, new ParametersWithIV(new KeyParameter(mKey), iv));
			return cipher.DoFinal(data, offset, length);
		}
	}
}
