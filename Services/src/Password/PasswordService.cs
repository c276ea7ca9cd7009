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
			return BitConverter.ToString(Pbkdf2.ComputeDerivedKey(new HMACSHA512(Encoding.UTF8.GetBytes(password)), Encoding.UTF8.GetBytes(email.ToLower()), Constants.PBKDF2_LOGIN_ITERATIONS, Constants.PBKDF2_LOGIN_KEY_LENGTH)).Replace("-", String.Empty).ToLower();
		}

		/// <summary>
		/// Genererar salt, erhåller nyckel, lagrar saltet och nyckeln offentligt i inställningsfilen.
		/// </summary>
		public static void SetHashForLocalPassword(string password)
		{
			byte[] salt = CryptoUtilities.GenerateCryptoSecureRandomBytes(32 /*bytes*/);
			byte[] key = Pbkdf2.ComputeDerivedKey(new HMACSHA512(Encoding.UTF8.GetBytes(password)), salt, Constants.PBKDF2_LOCAL_ITERATIONS, Constants.PBKDF2_LOCAL_KEY_LENGTH);
			
			PasswordServiceSettings.Default.LocalPasswordSalt = Convert.ToBase64String(salt);
			PasswordServiceSettings.Default.LocalPasswordHash = Convert.ToBase64String(key);
			PasswordServiceSettings.Default.Save();
		}

		public static bool ValidateLocalPassword(string password)
		{
			if (PasswordServiceSettings.Default.LocalPasswordSalt == null || PasswordServiceSettings.Default.LocalPasswordHash == null)
				return false;

			byte[] hash = Convert.FromBase64String(PasswordServiceSettings.Default.LocalPasswordHash);
			// A hash saved before the local iteration count has the login hash's length and count;
			// it is saved again in the local form once the password matches it.
			bool login_form = hash.Length == Constants.PBKDF2_LOGIN_KEY_LENGTH;
			byte[] key_to_match = Pbkdf2.ComputeDerivedKey(new HMACSHA512(Encoding.UTF8.GetBytes(password)), Convert.FromBase64String(PasswordServiceSettings.Default.LocalPasswordSalt), login_form ? Constants.PBKDF2_LOGIN_ITERATIONS : Constants.PBKDF2_LOCAL_ITERATIONS, login_form ? Constants.PBKDF2_LOGIN_KEY_LENGTH : Constants.PBKDF2_LOCAL_KEY_LENGTH);

			if (login_form && key_to_match.SequenceEqual(hash))
				SetHashForLocalPassword(password);

			return  key_to_match.SequenceEqual(hash);
		}

	}
}
