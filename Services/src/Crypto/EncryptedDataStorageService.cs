/*
 * Stores an object in a file that only the holder of an RSA private key can read. Create turns the
 * object into JSON through its ToJson method, encrypts that UTF-16 text with a random AES key and
 * IV, encrypts the AES key with the RSA public key and writes the three parts to disk; Read undoes
 * each step in reverse and deserializes the JSON into T.
 */
using System;
using System.Security.Cryptography;
using Services.Crypto;
using Daltaria.Utilities;

namespace Services.Crypto
{
	public class EncryptedDataStruct
	{
		public byte[] EncryptedKey { get; set; }
		public byte[] InitializationVector { get; set; }
		public byte[] EncryptedRecord { get; set; }

		public EncryptedDataStruct(byte[] key, byte[] iv, byte[] record)
		{
			EncryptedKey = key;
			InitializationVector = iv;
			EncryptedRecord = record;
		}
	}

	public static class ClassEncryptorService
	{
		public static void Create<T>(T ob, string file_name, string pub_key)
		{
			// T must have a public method named ToJson that takes no arguments and returns a
			// string, or the reflection call throws.
			var encrypted_record = CreateEncryptedStruct((string)typeof(T).GetMethod("ToJson").Invoke(ob, null), pub_key);

			WriteEncryptedStruct(file_name, encrypted_record);
		}

		private static EncryptedDataStruct CreateEncryptedStruct(string buffer, string pub_key)
		{
			using (var rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(pub_key);

				var key = CryptoUtilities.GenerateCryptoSecureRandomBytes(32);
				var iv = CryptoUtilities.GenerateCryptoSecureRandomBytes(16 /*bytes*/);

				// The true flag selects OAEP padding, which the decrypting side also passes; the
				// text is encoded as UTF-16 to match the decoding in Read.
				return new EncryptedDataStruct(rsa.Encrypt(key, true), iv, AESEncryptionService.Encrypt(System.Text.Encoding.Unicode.GetBytes(buffer), key, iv));
			}
		}

		private static void WriteEncryptedStruct(string file_name, EncryptedDataStruct input)
		{
			// FileMode.Create overwrites an existing file. Each field is a 4-byte length followed
			// by its bytes; with a 2048-bit RSA key, 256 is written and then 256 key bytes.
			using (var fs = System.IO.File.Open(file_name, System.IO.FileMode.Create))
			{
				using (var bw = new System.IO.BinaryWriter(fs))
				{
					bw.Write(input.EncryptedKey.Length);
					bw.Write(input.EncryptedKey);

					bw.Write(input.InitializationVector.Length);
					bw.Write(input.InitializationVector);

					bw.Write(input.EncryptedRecord.Length);
					bw.Write(input.EncryptedRecord);
				}
			}
		}
	}

	public static class ClassDecryptorService
	{
		public static T Read<T>(string file_path, string private_key)
		{
			if (!System.IO.File.Exists(file_path))
				throw new Exception();

			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(DecryptEncryptedStruct(ReadEncryptedData(file_path), private_key));
		}

		private static string DecryptEncryptedStruct(EncryptedDataStruct input, string private_key)
		{
			using (var rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(private_key);

				var aes_key = rsa.Decrypt(input.EncryptedKey, true);

				return System.Text.Encoding.Unicode.GetString(AESEncryptionService.Decrypt(input.EncryptedRecord, aes_key, input.InitializationVector));
			}
		}

		private static EncryptedDataStruct ReadEncryptedData(string record_file_name)
		{
			using (var fs = System.IO.File.Open(record_file_name, System.IO.FileMode.Open))
			{
				using (var reader = new System.IO.BinaryReader(fs))
				{
					// Fields are read in the order they were written, each length before its
					// bytes.
					var key_length = reader.ReadInt32();
					byte[] key = reader.ReadBytes(key_length);
					var iv_length = reader.ReadInt32();
					byte[] iv = reader.ReadBytes(iv_length);

					var record_length = reader.ReadInt32();
					byte[] record = reader.ReadBytes(record_length);

					return new EncryptedDataStruct(key, iv, record);
				}
			}
		}

	}
}
