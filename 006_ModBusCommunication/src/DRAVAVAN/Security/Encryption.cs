using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
namespace DRAVAVAN.Security
{
	/// <summary>
	/// Encryption based on Rijndael (AES) algorithm for safely storing passwords into configuration files.
	/// </summary>
	public class Encryption
	{
		/// <summary>
		/// Encrypt and decrypt derive the key from this same salt; changing it makes every stored
		/// ciphertext undecryptable.
		/// </summary>
		private static byte[] _salt = System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

		public static byte[] EncryptAES(byte[] plainText, string sharedSecret)
		{
			// An empty array is rejected as well as null, so callers cannot encrypt an empty
			// password or file.
			if (plainText == null || plainText.Length == 0) throw new ArgumentNullException("plainText");
			if (string.IsNullOrEmpty(sharedSecret)) throw new ArgumentNullException("sharedSecret");

			byte[] encrypted = null;

			RijndaelManaged aes = null;
			try
			{
				// Rfc2898DeriveBytes with no iteration count uses its default; the count must
				// match between encrypt and decrypt.
				var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

				aes = new RijndaelManaged();
				// Key and IV come from one derived stream, so the IV is fixed per password and
				// must be read after the key, as in DecryptAES.
				aes.Key = key.GetBytes(aes.KeySize / 8);
				aes.IV = key.GetBytes(aes.BlockSize / 8);

				var ict = aes.CreateEncryptor(aes.Key, aes.IV);

				using (var ms = new MemoryStream())
				{
					using (var cs = new CryptoStream(ms, ict, CryptoStreamMode.Write))
					{
						cs.Write(plainText, 0, plainText.Length);
					}
					encrypted = ms.ToArray();
				}
			}
			finally
			{
				if (aes != null)
				{
					// Clear wipes key material from memory even when encryption throws.
					aes.Clear();
				}
			}


			return encrypted;
		}



		public static byte[] DecryptAES(byte[] cipherText, string sharedSecret)
		{
			if (cipherText == null || cipherText.Length == 0) throw new ArgumentNullException("cipherText");
			if (string.IsNullOrEmpty(sharedSecret)) throw new ArgumentNullException("sharedSecret");

			RijndaelManaged aes = null;
			byte[] plaintext = null;

			try
			{
				var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

				// Create a RijndaelManaged object
				// with the specified key and IV.
				aes = new RijndaelManaged();
				// Same sizes and order as EncryptAES; the defaults are a 256-bit key and 128-bit
				// IV, so 32 then 16 bytes.
				aes.Key = key.GetBytes(aes.KeySize / 8);
				aes.IV = key.GetBytes(aes.BlockSize / 8);

				// Create a decrytor to perform the stream transform.
				var ict = aes.CreateDecryptor(aes.Key, aes.IV);

				using (var ms = new MemoryStream(cipherText))
				{
					using (var cs = new CryptoStream(ms, ict, CryptoStreamMode.Read))
					{
						var buffer = new byte[1024];

						using (var ms2 = new MemoryStream())
						{
							// Starts above zero so the loop runs at least once; a Read of zero
							// marks the end of the stream.
							var red = int.MaxValue;

							while (red > 0)
							{
								// A wrong password or damaged data usually makes the padding check
								// throw CryptographicException here.
								red = cs.Read(buffer, 0, buffer.Length);
								ms2.Write(buffer, 0, red);
							}

							plaintext = ms2.ToArray();
						}
					}
				}
			}
			finally
			{
				if (aes != null)
				{
					aes.Clear();
				}
			}


			return plaintext;
		}



		/// <summary>
		/// Encrypts data using the supplied password and writes it to a file.
		/// </summary>
		/// <param name="plainText">The data in clear text.</param>
		/// <param name="outputFile">The file to write encrypted data.</param>
		/// <param name="sharedSecret">A password used to generate a key for encryption.</param>
		public static void EncryptFileAES(byte[] plainText, string outputFile, string sharedSecret)
		{
			// Validates the path before encrypting so no work is done for a missing target.
			if(string.IsNullOrEmpty(outputFile)) throw new ArgumentNullException("outputFile");			

			var storage = EncryptAES(plainText, sharedSecret);

			File.WriteAllBytes(outputFile, storage);
		}

		/// <summary>
		/// Encrypts a file from its path and writes the ciphered data to disk using the specified path.
		/// </summary>
		/// <param name="inputFile">The file to encrypt.</param>
		/// <param name="outputFile">The file to write encrypted data.</param>
		/// <param name="sharedSecret">A password used to generate a key for encryption.</param>
		public static void EncryptFileAES(string inputFile, string outputFile, string sharedSecret)
		{
			if(string.IsNullOrEmpty(inputFile)) throw new ArgumentNullException("inputFile");
			
			var fileIn = File.ReadAllBytes(inputFile);

			EncryptFileAES(fileIn, outputFile, sharedSecret);
		}

	
		/// <summary>
		/// Decrypts a file using the given Key.
		/// </summary>
		/// <param name="inputFile">The file to decrypt.</param>		
		/// <param name="sharedSecret">A password used to generate a key for decryption.</param>
		/// <returns>The decrypted data.</returns>
		public static byte[] DecryptFileAES(string inputFile, string sharedSecret)
		{
			if(string.IsNullOrEmpty(inputFile)) throw new ArgumentNullException("inputFile");			

			var plainText = DecryptAES(File.ReadAllBytes(inputFile), sharedSecret);			

			return plainText;
		}

		/// <summary>
		/// Writes the whole decrypted content at once, overwriting any existing output file.
		/// </summary>
		public static void DecryptFileAES(string inputFile, string outputFile, string sharedSecret)
		{
			
			if(string.IsNullOrEmpty(outputFile)) throw new ArgumentNullException("outputFile");

			var plainText = DecryptFileAES(inputFile, sharedSecret);

			File.WriteAllBytes(outputFile, plainText);
		}
	}
}
