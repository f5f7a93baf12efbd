/*
 * Encrypts and decrypts strings with Rijndael set to 128-bit blocks (AES), CBC mode and PKCS7
 * padding. Encrypt puts a fresh random IV in front of the ciphertext and turns the whole into
 * URL-safe Base64 through WeldarenBase64. A key must be set through SetKey, or passed per call as
 * URL-safe Base64, before Encrypt or Decrypt is called. Encrypt makes a new IV on every call and
 * overwrites whatever SetIV stored, while Decrypt reads its IV from the first 16 bytes of its
 * input.
 */
using System.Text;
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.IO;

namespace Weldaren
{
	public class CryptManager
	{
		//秘密鍵
		private byte[] _key;
		//初期ベクトル
		private byte[] _IV;
		//初期化ベクトルのサイズ
		private const int IV_SIZE = 16;
        /// <summary>
        /// Holds only the cipher settings; AesEncrypt and AesDecrypt pass the key and IV straight
        /// to CreateEncryptor/CreateDecryptor, so _aes.Key is not what encrypts.
        /// </summary>
        private RijndaelManaged _aes = new RijndaelManaged();
	
		//初期化
		public CryptManager()
		{
            // A 128-bit block makes the IV 16 bytes, which matches the IV_SIZE that Decrypt uses
            // to split its input.
            _aes.BlockSize = 128;
            _aes.KeySize   = 128;
            _aes.Mode      = CipherMode.CBC;
            _aes.Padding   = PaddingMode.PKCS7;
		}
		//共通鍵をbyte[]の形でSetKeyする
		public void SetKey(byte[] key)
		{
			_key = key;
		}
		//共通鍵をstringの形でSetKeyする
		public void SetKey(string key)
		{
			// Each ASCII character gives one byte, so a 16-character string yields a 16-byte key.
			_key = ASCIIEncoding.ASCII.GetBytes(key);
		}
		//byte[]の形でSetIVする
		public void SetIV(byte[] iv)
		{
			_IV = iv;
		}
		//stringの形でSetIVする
		public void SetIV(string iv)
		{
			_IV = ASCIIEncoding.ASCII.GetBytes(iv);
		}
		//IVを作る
		public void MakeIV()
		{
			// GenerateIV fills _aes.IV with random bytes of block size, and Encrypt puts the copy
			// kept in _IV in front of its output.
			_aes.GenerateIV();
			_IV = _aes.IV;
		}
		//str:暗号化したい文字列
		//クエリをBase64URLセーフに暗号化してくれます
		public string Encrypt(string str, string common_key = "")
        {
        	//引数に共通鍵があったら置き換える
        	MakeIV();
            // Worked size: "hello" is 5 UTF-8 bytes, and PKCS7 pads it to one 16-byte block. The
            // IV adds 16 more bytes, and the 32 bytes become 43 URL-safe characters once the
            // single '=' is stripped.
            byte[] data = Encoding.UTF8.GetBytes(str);
            byte[] key;
            // A non-empty common_key is URL-safe Base64 of the raw key and replaces _key for this
            // call only.
            if (!string.IsNullOrEmpty(common_key))
            {
            	key = WeldarenBase64.SafeBase64Decode(common_key);
            }
            else
            {
            	key = _key;
            }
            byte[] encSrc= AesEncrypt(data, key, _IV);
            // The IV comes first and the ciphertext after it, which is the layout Decrypt splits.
            byte[] result= new byte[_IV.Length + encSrc.Length];
            _IV.CopyTo(result, 0);
            encSrc.CopyTo(result, _IV.Length);
            
            string str_base = WeldarenBase64.SafeBase64Encode(result);
            
            return str_base;
        }
		//base64URLセーフをクエリ文字に戻します
		public string Decrypt(string str, string common_key = "")
		{
			// Null or empty input returns an empty string without touching the key.
			if(string.IsNullOrEmpty(str))
			{
				return string.Empty;
			}
			byte[] enc_base = WeldarenBase64.SafeBase64Decode(str);
            byte[] iv       = new byte[IV_SIZE];
            // If the input decodes to fewer than 16 bytes, the array length here is negative and
            // creating the array throws OverflowException.
            byte[] enc      = new byte[enc_base.Length - IV_SIZE];
            byte[] key;
            if (!string.IsNullOrEmpty(common_key))
            {
            	key= WeldarenBase64.SafeBase64Decode(common_key);
            }
            else
            {
            	key = _key;
            }
            Buffer.BlockCopy(enc_base, 0,     iv, 0, IV_SIZE);
            Buffer.BlockCopy(enc_base, IV_SIZE, enc, 0, enc.Length);
            
            byte[] decSrc = AesDecrypt(enc, key, iv);
            string str_dec = Encoding.UTF8.GetString(decSrc);
            
            return str_dec;
		}

        private byte[] AesEncrypt(byte[] source,byte[] key,byte[] iv)
        {
            byte[] encrypted;

            using(MemoryStream ms = new MemoryStream())
            {
                // CreateEncryptor throws if the key is not a valid AES key length such as 16, 24
                // or 32 bytes.
                using(CryptoStream cs = new CryptoStream(ms,_aes.CreateEncryptor(key,iv),CryptoStreamMode.Write))
                {
                    cs.Write(source,0,source.Length);
                    // FlushFinalBlock writes the padded last block; reading ms before it would
                    // drop that block.
                    cs.FlushFinalBlock();

                    encrypted = ms.ToArray();
                }
            }

            return encrypted;
        }

        private byte[] AesDecrypt(byte[] source,byte[] key,byte[] iv)
        {
            byte[] decrypted;

            using(MemoryStream ms = new MemoryStream())
            {
                using(CryptoStream cs = new CryptoStream(ms,_aes.CreateDecryptor(key,iv),CryptoStreamMode.Write))
                {
                    cs.Write(source,0,source.Length);
                    // Here FlushFinalBlock removes the PKCS7 padding and throws
                    // CryptographicException when the padding does not check out, which a wrong
                    // key or IV usually causes.
                    cs.FlushFinalBlock();

                    decrypted = ms.ToArray();
                }
            }

            return decrypted;
        }
    
	}
}
