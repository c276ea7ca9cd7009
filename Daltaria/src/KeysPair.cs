/*
 * Holds a user's RSA key pair, with the private key kept only in password-encrypted form.
 * `Generate` creates a 4096-bit pair, stores the public XML and encrypts the private XML with the
 * password through `CryptData`; `PlainPrivateKey` decrypts again on every read. Keys can also be
 * taken from an API response.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Services.Crypto;
using Daltaria.Utilities;

namespace Daltaria
{
    public class KeysPair
    {
        public PasswordBase Password { get; set; }

        public string PublicKey { get; set; }
        public string EncryptedPrivateKey { get; set; }
        public string PlainPrivateKey => DecryptPrivateKey();
        /// <summary>
        /// True only when both the public and the encrypted private key are non-empty.
        /// </summary>
        public bool Exists => ! (String.IsNullOrEmpty(PublicKey) || String.IsNullOrEmpty(EncryptedPrivateKey));

        public KeysPair()
        {
            Password = new PasswordBase();
        }

        public void Generate()
        {
            using (RSACryptoServiceProvider csp = new RSACryptoServiceProvider(4096))
            {
                PublicKey = csp.ToXmlString(false);
                EncryptedPrivateKey = EncryptPrivateKey(csp.ToXmlString(true));

                // Keeps the generated key out of the CSP key store once the provider is disposed.
                csp.PersistKeyInCsp = false;
            }
        }

        public async Task GenerateAsync()
        {
            await Task.Run(() =>
            {
                Generate();
            });
        }

        private string EncryptPrivateKey(string privateKey)
        {
            Log.File("KeysPair.EncryptPrivateKey");
            // Uses the default `CryptData` settings: strong key, 10000 iterations.
            var cryptData = new CryptData(Password.PlainBytesUTF8);
            var encryptedKey = cryptData.Encrypt(privateKey);
            Log.File("KeysPair.EncryptPrivateKey done");
            return encryptedKey;
        }

        private string DecryptPrivateKey()
        {
            if (String.IsNullOrEmpty(EncryptedPrivateKey))
            {
                return null;
            }

            // A wrong password makes `Decrypt` return null, and `GetString(null)` throws, so the
            // UTF-8 password form is tried first and the web form second; a failure in the second
            // attempt reaches the caller.
            try
            {
                var cryptData = new CryptData(Password.PlainBytesUTF8);
                byte[] plainBytes = cryptData.Decrypt(EncryptedPrivateKey);
                return Encoding.Unicode.GetString(plainBytes);
            }
            catch
            {
                var cryptData = new CryptData(Password.PlainBytesWeb);
                byte[] plainBytes = cryptData.Decrypt(EncryptedPrivateKey);
                return Encoding.Unicode.GetString(plainBytes);
            }
        }

        public void Assign(API.Responses.SubResponses.APISubKeysPairResponse apiKeys)
        {
            // A response without keys leaves the current keys unchanged.
            if (! apiKeys.HasKeys) return;
            PublicKey = apiKeys.Public;
            EncryptedPrivateKey = apiKeys.Private;
        }
    }
}
