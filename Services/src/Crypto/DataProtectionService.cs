/*
 * Wraps Windows DPAPI so byte arrays can be protected for the current user or for the whole
 * machine. Each Protect method draws 32 random bytes of extra entropy and returns them, in the
 * InitializationVector field, together with the protected bytes; the matching Unprotect method
 * needs both back and the same scope, or decryption fails.
 */
using System.Security.Cryptography;
using Daltaria.Utilities;

namespace Services.Crypto
{
	public class ProtectedDataStruct
	{
		public byte[] InitializationVector { get; set; }
		public byte[] Data { get; set; }

		public ProtectedDataStruct(byte[] iv, byte[] data)
		{
			InitializationVector = iv;
			Data = data;
		}
	}


	public class DataProtectionService
	{
		public static ProtectedDataStruct ProtectDataUser(byte[] data_to_protect)
		{
			var protection_entropy = CryptoUtilities.GenerateCryptoSecureRandomBytes(32 /*bytes*/);

			// User scope ties the result to this user's Windows credentials; machine scope, below,
			// lets any account on the same machine unprotect it.
			var protected_data = ProtectedData.Protect(data_to_protect, protection_entropy, DataProtectionScope.CurrentUser);

			return new ProtectedDataStruct(protection_entropy, protected_data);
		}

		public static ProtectedDataStruct ProtectDataMachine(byte[] data_to_protect)
		{
			var protection_entropy = CryptoUtilities.GenerateCryptoSecureRandomBytes(32 /*bytes*/);

			var protected_data = ProtectedData.Protect(data_to_protect, protection_entropy, DataProtectionScope.LocalMachine);

			return new ProtectedDataStruct(protection_entropy, protected_data);
		}

		public static byte[] UnprotectDataUser(ProtectedDataStruct protected_data)
		{
			return ProtectedData.Unprotect(protected_data.Data, protected_data.InitializationVector, DataProtectionScope.CurrentUser);
		}

		public static byte[] UnprotectDataMachine(ProtectedDataStruct protected_data)
		{
			return ProtectedData.Unprotect(protected_data.Data, protected_data.InitializationVector, DataProtectionScope.LocalMachine);
		}
	}
}
