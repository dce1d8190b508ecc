using System;
using System.Security.Cryptography;
using System.Text;

// Decrypts the game's data files: base64 of AES-256-CBC (PKCS7), the key the SHA-256 of the loader's key
// string and the IV the MD5 of the same string; the plain text is UTF-8.
public class DataSecurity
{
	public static string Decrypt(string text, string key, out bool success)
	{
		success = false;

		try
		{
			using (Aes aes = Aes.Create())
			{
				byte[] keyBytes = Encoding.UTF8.GetBytes(key);
				aes.Key = SHA256.HashData(keyBytes);
				aes.IV = MD5.HashData(keyBytes);

				byte[] data = Convert.FromBase64String(text.Trim());
				string plain = Encoding.UTF8.GetString(aes.DecryptCbc(data, aes.IV));

				success = true;
				return plain;
			}
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}
}
