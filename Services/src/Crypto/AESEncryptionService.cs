/*
 * Symmetric AES-256-CBC encryption over byte arrays, with a JSON envelope variant. EncryptToJson
 * draws a fresh 16-byte IV, encrypts, and serializes the IV and ciphertext together;
 * DecryptFromJson reads both back and calls Decrypt with the same key.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Daltaria.Utilities;

namespace Services.Crypto
{
	public class AESCryptedStruct
	{
		public byte[] IV { get; set; }
		public byte[] Data { get; set; }
	}

	public static class AESEncryptionService
	{
		public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
		{
			using (MemoryStream memory_stream = new MemoryStream())
			{
				using (RijndaelManaged cipher = new RijndaelManaged() { KeySize = 256, BlockSize = 128, Mode = CipherMode.CBC })
				{
					// Only the first 32 key bytes are used, so a longer key gives the same result
					// as its first 32 bytes; Decrypt makes the same cut.
					using (var crypto_stream = new CryptoStream(memory_stream, cipher.CreateEncryptor(key.Take(32).ToArray(), iv), CryptoStreamMode.Write))
					{
						crypto_stream.Write(data, 0, data.Length);
						// Closing flushes the final padded block, so reading the buffer before
						// this would miss it; MemoryStream.ToArray still works after the close.
						crypto_stream.Close();

						return memory_stream.ToArray();
					}
				}
			}
		}

		public static string EncryptToJson(byte[] data, byte[] key)
		{
			// A new IV per call makes the same data and key give different output; the IV is
			// stored unencrypted next to the data.
			var iv = CryptoUtilities.GenerateCryptoSecureRandomBytes(16);

			var crypted_record = new AESCryptedStruct()
			{
				IV = iv,
				Data = Encrypt(data, key, iv)
			};

			return JsonConvert.SerializeObject(crypted_record);
		}

		public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
		{
			using (MemoryStream memory_stream = new MemoryStream())
			{
				using (RijndaelManaged cipher = new RijndaelManaged() { KeySize = 256, BlockSize = 128, Mode = CipherMode.CBC })
				{
					using (var crypto_stream = new CryptoStream(memory_stream, cipher.CreateDecryptor(key.Take(32).ToArray(), iv), CryptoStreamMode.Write))
					{
						crypto_stream.Write(data, 0, data.Length);
						crypto_stream.Close();

						return memory_stream.ToArray();
					}
				}
			}
		}

		public static byte[] DecryptFromJson(string json, byte[] key)
		{
			var crypted_record = JsonConvert.DeserializeObject<AESCryptedStruct>(json);

			return Decrypt(crypted_record.Data, key, crypted_record.IV);
		}
	}
}
