/*
 * Turns text into a lowercase hex string of AES-CBC ciphertext and back, keyed by a passphrase
 * string. Encode goes UTF-8 text, then Base64, then encryption, then hex; Decode reverses each
 * step in the opposite order. Both build the same 16-byte IV array, so output from one side
 * decodes only on the other. Any failure along the way comes back as an empty string rather than
 * an exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace Crypto
{
    public class CryptoRijndaelHex
    {
        public CryptoRijndaelHex()
        {
        }

        /// <summary>
        /// Returns empty for empty text or key, or when anything inside throws.
        /// </summary>
        public static string Encode(string strKey, string strText)
        {
            string strRet;

            //引数チェック
            if (string.IsNullOrEmpty(strText))
            {
                strRet = string.Empty;
                return strRet;
            }
            if (string.IsNullOrEmpty(strKey))
            {
                strRet = string.Empty;
                return strRet;
            }

            try
            {
                byte[] byArrText, byArrKey;
                byte[] byArrRet;

                //strTextをUTF8でbyte配列に変換
                byArrText = System.Text.Encoding.UTF8.GetBytes(strText); 
                
                //keyをbyte配列に変換
                byArrKey = System.Text.Encoding.UTF8.GetBytes(strKey);
                
                //Base64エンコード
                strText = Convert.ToBase64String(byArrText);

                byte[] IV = new byte[16];
                using (RijndaelManaged Aes = new RijndaelManaged())
                {
                    Aes.Key = byArrKey;
                    Aes.Mode = CipherMode.CBC;
                    Aes.Padding = PaddingMode.PKCS7;
                    ICryptoTransform encryptor = Aes.CreateEncryptor(Aes.Key, IV);

                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (var swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(strText);
                            }
                            // Read only after the StreamWriter's using block ends, because
                            // disposing it closes the CryptoStream and writes the final
                            // PKCS7-padded block into msEncrypt.
                            byArrRet = msEncrypt.ToArray();

                            strRet = BytesToHex(byArrRet);
                        }
                    }
                }
            }
            catch
            {
                strRet = string.Empty;
            }
            return strRet;
        }

        public static string Decode(string strKey, string strText)
        {
            string strRet;

            if (string.IsNullOrEmpty(strKey))
            {
                strRet = string.Empty;
                return strRet;
            }
            if (string.IsNullOrEmpty(strText))
            {
                strRet = string.Empty;
                return strRet;
            }

            try
            {
                byte[] IV = new byte[16];
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(strKey);
                // Hex that cannot be parsed comes back null and is caught by the check below, so
                // Decode returns empty.
                byte[] byArrText = HexToBytes(strText);
                if (byArrText == null || byArrText.Length <= 0)
                {
                    strRet = string.Empty;
                    return strRet;
                }
                if (buffer == null || buffer.Length <= 0)
                {
                    strRet = string.Empty;
                    return strRet;
                }

                using (RijndaelManaged Aes = new RijndaelManaged())
                {
                    Aes.Key = buffer;
                    Aes.Mode = CipherMode.CBC;
                    Aes.Padding = PaddingMode.PKCS7;
                    ICryptoTransform decryptor = Aes.CreateDecryptor(Aes.Key, IV);

                    using (MemoryStream msDecrypt = new MemoryStream(byArrText))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                // NUL characters are stripped before the Base64 decode, since any
                                // left in the string would make FromBase64String throw.
                                strRet = srDecrypt.ReadToEnd().Replace("\0", string.Empty);
                                byte[] byText = Convert.FromBase64String(strRet);
                                strRet = System.Text.Encoding.UTF8.GetString(byText);
                            }
                        }
                    }
                }
            }
            catch
            {
                strRet = string.Empty;
            }
            return strRet;
        }

        private static string BytesToHex(byte[] byText)
        {
            string strRet;

            if(byText == null || byText.Length < 1)
            {
                return string.Empty;
            }
            try
            {
                StringBuilder Buffer = new StringBuilder();
                string m_HexTable = "0123456789ABCDEF";
                foreach (byte b in byText)
                {
                    // The high nibble indexes the table first, then the low nibble: 0xA7 gives "A"
                    // then "7", lowercased to "a7" below.
                    Buffer.Append(m_HexTable[b >> 4]);
                    Buffer.Append(m_HexTable[b & 0xf]);
                }
                strRet = Buffer.ToString().ToLower();
            }
            catch
            {
                strRet = string.Empty;
            }
            return strRet;
        }

        private static byte[] HexToBytes(string strText)
        {
            byte[] byRet;

            if (string.IsNullOrEmpty(strText))
            {
                return null;
            }
            try
            {
                // Odd-length input, such as "abc", makes a 1-byte array; at i = 2, Substring(2, 2)
                // throws, so the catch returns null.
                byRet = new byte[strText.Length / 2];
                for (int i = 0; i < strText.Length; i += 2)
                {
                    // HexNumber parses both cases, so the lowercase output of BytesToHex reads
                    // back here.
                    byRet[i / 2] = byte.Parse(strText.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch
            {
                byRet = null;
            }
            return byRet;
        }
    }
}
