/*
 * Converts bytes to and from the URL-safe Base64 used in queries. Encoding maps "+" and "/" to "-"
 * and "_" and drops "=" padding, and decoding reverses both. Each direction runs under its own
 * static lock.
 */
using System;

namespace Weldaren
{
    public static class WeldarenBase64
    {
        private static object _encLock = new object();
        private static object _decLock = new object();

		//クエリをBase64URLセーフに暗号化してくれます
        public static string SafeBase64Encode(byte[] encByte)
        {
            string base64Str = string.Empty;
            lock(_encLock)
            {
                base64Str = Convert.ToBase64String(encByte);
                base64Str = base64Str.Replace("+", "-").Replace("/", "_");
                base64Str = base64Str.Replace("=",string.Empty);
            }

            return base64Str;
        }

		//base64URLセーフをクエリ文字に戻します
        public static byte[] SafeBase64Decode(string str)
        {
            byte[] decByte;
            lock(_decLock)
            {
                str = str.Replace("-","+").Replace("_","/");
                // Pads the length to a multiple of 4: a 43-character string gets (4 - 3) % 4 = 1
                // "=", and a 44-character one gets none.
                str = str.PadRight(str.Length + (4 - str.Length % 4) % 4, '=');
                decByte = Convert.FromBase64String(str);
            }
            return decByte;
        }

    }
}
