// DES (CBC, PKCS7) used by App.Encode/Decode.
using System.Security.Cryptography;

public static class Crypto
{
	public static byte[] DESEncrypt(byte[] data, byte[] key, byte[] iv)
	{
		return Run(data, key, iv, true);
	}

	public static byte[] DESDecrypt(byte[] data, byte[] key, byte[] iv)
	{
		return Run(data, key, iv, false);
	}

	/// <summary>
	/// Each call makes its own DES instance, and key and iv must be 8 bytes each. Encryption pads
	/// to a multiple of 8, so 13 input bytes become 16.
	/// </summary>
	static byte[] Run(byte[] data, byte[] key, byte[] iv, bool encrypt)
	{
		using (DES des = DES.Create())
		{
			des.Mode = CipherMode.CBC;
			des.Padding = PaddingMode.PKCS7;
			using (ICryptoTransform t = encrypt ? des.CreateEncryptor(key, iv) : des.CreateDecryptor(key, iv))
			{
				return t.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}
}
