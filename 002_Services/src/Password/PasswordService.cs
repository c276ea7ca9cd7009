using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using CryptSharp.Utility;
using Daltaria.Utilities;

namespace Services.Password
{
	public static class PasswordService
	{
		public static string HashForLogin(string email, string password)
		{
			return BitConverter.ToString(Pbkdf2.ComputeDerivedKey(new HMACSHA512(Encoding.UTF8.GetBytes(password)), Encoding.UTF8.GetBytes(email.ToLower()), 10, 64)).Replace("-", String.Empty).ToLower();
		}

		/// <summary>
		/// Genererar salt, erhåller nyckel, lagrar saltet och nyckeln offentligt i inställningsfilen.
		/// </summary>
		public static void SetHashForLocalPassword(string password)
		{
			byte[] salt = CryptoUtilities.GenerateCryptoSecureRandomBytes(32 /*bytes*/);
			byte[] key = Pbkdf2.ComputeDerivedKey(new HMACSHA512(Encoding.UTF8.GetBytes(password)), salt, 10, 64);
			
			PasswordServiceSettings.Default.LocalPasswordSalt = Convert.ToBase64String(salt);
			PasswordServiceSettings.Default.LocalPasswordHash = Convert.ToBase64String(key);
			PasswordServiceSettings.Default.Save();
		}

		public static bool ValidateLocalPassword(string password)
		{
			if (PasswordServiceSettings.Default.LocalPasswordSalt == null || PasswordServiceSettings.Default.LocalPasswordHash == null)
				return false;

			byte[] key_to_match = Pbkdf2.ComputeDerivedKey(new HMACSHA512(Encoding.UTF8.GetBytes(password)), Convert.FromBase64String(PasswordServiceSettings.Default.LocalPasswordSalt), 10, 64);

			return  key_to_match.SequenceEqual(Convert.FromBase64String(PasswordServiceSettings.Default.LocalPasswordHash));
		}

	}
}
