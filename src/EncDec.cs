using System;
using System.IO;
using System.Security.Cryptography;

namespace Rags
{
	/// <summary>
	/// Encryption of save files and serialized game files: AES, with the key and IV derived from
	/// the given string and a random salt by PBKDF2 (Rfc2898DeriveBytes). A file is the 16-byte
	/// salt followed by the encrypted data.
	/// </summary>
	public static class EncDec
	{
		private const int SaltSize = 16;
		private const int Iterations = 10000;

		public static void Encrypt(string plainFile, string targetFile, string key)
		{
			byte[] salt = new byte[SaltSize];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(salt);
			}
			using (FileStream input = File.OpenRead(plainFile))
			using (FileStream output = File.Create(targetFile))
			using (Aes aes = CreateAes(key, salt))
			{
				output.Write(salt, 0, salt.Length);
				using (CryptoStream cs = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					input.CopyTo(cs);
				}
			}
		}

		/// <summary>
		/// Writes the plain bytes of inFile into ms and hands back in cs the open stream they were
		/// read through; the caller closes it. A file that was not encrypted with this key gives
		/// no bytes and leaves cs null, so the caller's deserialization fails into its own error
		/// path (frmMain.LoadGame calls this outside its try and shows "unreadable" from the
		/// deserialization's catch). A missing file throws.
		/// </summary>
		public static void Decrypt(string inFile, ref MemoryStream ms, ref CryptoStream cs, string key)
		{
			FileStream input = File.OpenRead(inFile);
			byte[] salt = new byte[SaltSize];
			if (input.Read(salt, 0, SaltSize) == SaltSize)
			{
				try
				{
					using (Aes aes = CreateAes(key, salt))
					{
						CryptoStream decrypting = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read);
						decrypting.CopyTo(ms);
						cs = decrypting;
						return;
					}
				}
				catch (CryptographicException)
				{
				}
				catch (ArgumentException)
				{
					// Mono's answer to data that is not a whole number of blocks.
				}
			}
			input.Dispose();
			ms.SetLength(0);
		}

		private static Aes CreateAes(string key, byte[] salt)
		{
			Aes aes = Aes.Create();
			using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(key, salt, Iterations))
			{
				aes.Key = kdf.GetBytes(32);
				aes.IV = kdf.GetBytes(16);
			}
			return aes;
		}
	}
}
