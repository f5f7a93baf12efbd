/*
 * Symmetric XOR coder. Encrypt XORs the ASCII bytes with a repeating key and writes each result as
 * three decimal digits. Decrypt parses those digit triples back into bytes and applies the same
 * XOR.
 */
using System.Text;

public static class LKEncoder
{
	public static string Encrypt(string byt, string kye)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(byt);
		byte[] bytes2 = Encoding.ASCII.GetBytes(kye);
		int num = 0;
		string text = string.Empty;
		for (int i = 0; i < bytes.Length; i++)
		{
			if (num >= bytes2.Length)
			{
				// The key index cycles, so with a two-byte key the bytes used are key[0], key[1],
				// key[0], key[1], and so on.
				num = 1;
			}
			else
			{
				num++;
			}
			bytes[i] ^= bytes2[num - 1];
			// For example, 'A' (65) XOR 'B' (66) gives 3, which is written as "003"; a byte never
			// exceeds 255, so three digits always suffice.
			text += string.Format("{0:000}", bytes[i]);
		}
		return text;
	}

	public static string Decrypt(string byt, string key)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(key);
		// If the input length is not a multiple of three, the trailing characters are dropped; a
		// triple above 255 makes byte.Parse throw.
		byte[] array = new byte[byt.Length / 3];
		for (int i = 0; i < byt.Length / 3; i++)
		{
			array[i] = byte.Parse(byt.Substring(i * 3, 3));
		}
		int num = 0;
		for (int j = 0; j < array.Length; j++)
		{
			if (num >= bytes.Length)
			{
				num = 1;
			}
			else
			{
				num++;
			}
			array[j] ^= bytes[num - 1];
		}
		return Encoding.ASCII.GetString(array);
	}
}
