/*
 * Encrypts byte arrays with AES-128 in CBC mode and decrypts them again, checking a checksum.
 * encryptCBC puts a checksum from Crc32.checksumBytes in front of the data, pads the result,
 * encrypts it under a fresh random IV, and returns the IV followed by the ciphertext. decryptCBC
 * takes the IV from the first 16 bytes, decrypts the rest, strips the padding, and compares the
 * checksum. Both methods write into the shared mIV field, so its value is whatever IV was last
 * used.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Linq;

using Ionic.Zlib;


namespace Library {       

    public class Aes128{
        byte[] mKey;  //16bytes fix
        byte[] mIV;   //初期化ベクタ　128bit

        /// <summary>
        /// The key is stored as given; KeySize is set to 128, so the key must be 16 bytes.
        /// </summary>
        public Aes128(byte[] key) {
            RNGCryptoServiceProvider rmg = new RNGCryptoServiceProvider();
            mKey = key;
            mIV = new byte[16];
            rmg.GetBytes(mIV);
        }
        
        public Aes128(string key){
            RNGCryptoServiceProvider rmg = new RNGCryptoServiceProvider();
            // ASCII stores one byte per character, so a 16-character key gives the 128-bit key.
            mKey = System.Text.Encoding.ASCII.GetBytes (key);
            mIV = new byte[16];
            rmg.GetBytes(mIV);
        }
        
        //iosにはpkcs7はないし、かわりにpkcs5Paddingが提供されているが、128以外しか適用できない
        //ということで作った(ビット長も制限がない)
        private byte[] pkcs5Padding (byte[] src, int blocksize) {
            // Always adds 1 to blocksize bytes, each byte equal to the count. For example, 20
            // bytes with blocksize 16 gives 12 bytes of value 12 and a 32-byte result; 32 bytes
            // gets a whole extra block of 16s.
            int paddingLen = blocksize - src.Length % blocksize;
            byte[] padding = new byte[src.Length + paddingLen];

            System.Buffer.BlockCopy(src, 0, padding, 0, src.Length);
            for (int i = src.Length; i < src.Length + paddingLen; ++i) {
                padding[i] = (byte)paddingLen;
            }

            return padding;
        }
        
        //pkcs5Paddingを解除するだけ
        private byte[] pkcs5Unpadding(byte[] src){
            // The last byte gives the padding length; if it is larger than the array, the input is
            // returned unchanged.
            int paddingLen = src[src.Length-1];

            if (src.Length < paddingLen) {
                return src;
            }

            byte[] unpadding = new byte[src.Length - paddingLen];
            System.Buffer.BlockCopy(src, 0, unpadding, 0, src.Length - paddingLen);
            return unpadding;
        }

        //チェックサムを加えて、128ビットcbcで暗号化
        public byte[] encryptCBC(byte[] data){

            //暗号化したデータを書き込むための MemoryStreamを作成 
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Padding = PaddingMode.None;		// パディングは pkcs5Padding で自前で行う 
            rijndael.Mode = CipherMode.CBC;          // CBC モード
            rijndael.KeySize = 128;			 //128bitaes
            rijndael.BlockSize = 128;		 //blocksize 128 bit 

            // A new random IV is drawn for each call and kept in mIV, so the same plaintext
            // encrypts differently each time.
            new RNGCryptoServiceProvider().GetBytes(mIV);
            ICryptoTransform encryptor = rijndael.CreateEncryptor(mKey, mIV);
            MemoryStream outStream = new MemoryStream();
            var aesStream =  
                new CryptoStream(outStream, encryptor, CryptoStreamMode.Write);
            
            //crcを加える
            byte[] checksum = Crc32.checksumBytes(data, 16);
            byte[] srcWithCrc = new byte[data.Length + checksum.Length];
            
            System.Buffer.BlockCopy(checksum, 0, srcWithCrc, 0, checksum.Length);
            System.Buffer.BlockCopy(data, 0, srcWithCrc, checksum.Length, data.Length);
            // Padding makes the input a multiple of 16, which PaddingMode.None requires. For
            // example, 10 data bytes plus 16 checksum bytes is 26, padded to 32, and the output is
            // 16+32=48 bytes.
            srcWithCrc = pkcs5Padding(srcWithCrc, 16);
            
            aesStream.Write(srcWithCrc, 0, srcWithCrc.Length);
            // Completes the transform so outStream holds all the ciphertext before it is copied
            // out.
            aesStream.FlushFinalBlock(); 
            
            //アルゴリズムを作るのが面倒だったので暗号化部分とivを連結したものを出力            
            //IV16バイト+暗号化したものを返す(ivは初期化ベクタ)//
            byte[] ret = new byte[mIV.Length + outStream.Length];
            
            System.Buffer.BlockCopy(mIV, 0, ret, 0, mIV.Length);
            System.Buffer.BlockCopy(outStream.ToArray(), 0, ret, mIV.Length, outStream.ToArray().Length);
            return ret;
        }

        //まず16バイトからivを切り出して、復号、その後チェックサムが一致するか確認する
        public byte[] decryptCBC(byte[] data){
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Padding = PaddingMode.None;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = 128;
            rijndael.BlockSize = 128;
            
            byte[] dataPart = new byte[data.Length - mIV.Length];
            byte[] decryptData = new byte[dataPart.Length];

            //暗号化されたデータを複合化するために CryptoStream へ渡す MemoryStream //
            System.Buffer.BlockCopy(data, 0, mIV, 0, mIV.Length);
            System.Buffer.BlockCopy(data, mIV.Length, dataPart, 0, dataPart.Length);
    
            ICryptoTransform decryptor = rijndael.CreateDecryptor(mKey, mIV);
            var inStream = new MemoryStream(dataPart);
            var aesStream =  
                new CryptoStream(inStream, decryptor, CryptoStreamMode.Read);
            // Without a padding mode, the plaintext is the same length as the ciphertext.
            aesStream.Read(decryptData, 0, decryptData.Length);
            
            decryptData = pkcs5Unpadding(decryptData);
            
            byte[] checksum = new byte[16];
            // After unpadding, at least 16 bytes must remain for the checksum.
            byte[] srcEncrypted = new byte[decryptData.Length-checksum.Length];
            System.Buffer.BlockCopy(decryptData, 0, checksum, 0, checksum.Length);         
            System.Buffer.BlockCopy(decryptData, checksum.Length, srcEncrypted, 0, decryptData.Length-checksum.Length);
            
            //ここで一致せずエラーはチェックサムエラー//
            if(!Crc32.checksumBytes(srcEncrypted, checksum.Length).SequenceEqual(checksum)){
                throw new Exception("aes crc error.");
            }
            
            return srcEncrypted;
        }
    }
}
