/*
 * An instance takes both key pairs from the settings when constructed, and Password hands one
 * SecureString to both pairs. Save writes all four values back. PrivateKeys builds a short-lived
 * instance just to return the plain private keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using API.Endpoints;
using API.Responses;
using API.Responses.SubResponses;

namespace Daltaria.User.Account
{
    /// <summary>
    /// The user's personal and company key pairs as the settings hold them; the private keys are
    /// encrypted with the user's password.
    /// </summary>
    public class UserKeys
    {
        /// <summary>
        /// A snapshot taken at construction, so settings changed afterwards are not seen by this
        /// instance.
        /// </summary>
        public KeysPair Personal { get; } = new KeysPair { PublicKey = Config.Property.UserPublicKey, EncryptedPrivateKey = Config.Property.UserPrivateKey };
        public KeysPair Company { get; } = new KeysPair { PublicKey = Config.Property.CompanyPublicKey, EncryptedPrivateKey = Config.Property.CompanyPrivateKey };

        public SecureString Password
        {
            get => Personal.Password.Secure;
            // Both pairs get the same password; the getter returns the personal pair's password.
            set { Personal.Password.Secure = value; Company.Password.Secure = value; }
        }

        /// <summary>
        /// A non-admin needs only the personal pair, while an admin also needs the company pair.
        /// </summary>
        public bool HasAll => Personal.Exists && (!CurrentUser.IsAdmin || Company.Exists);

        public void Assign(APISubKeysResponse keys)
        {
            // A null response, or a response missing one part, leaves that pair unchanged.
            if (keys?.Personal != null) Personal.Assign(keys.Personal);
            if (keys?.Company != null) Company.Assign(keys.Company);
        }

        public void Save()
        {
            Config.Property.UserPublicKey = Personal.PublicKey;
            Config.Property.UserPrivateKey = Personal.EncryptedPrivateKey;
            Config.Property.CompanyPublicKey = Company.PublicKey;
            Config.Property.CompanyPrivateKey = Company.EncryptedPrivateKey;
            Config.Save();
        }

        public Task<APIUploadResponse> UploadAsync(string token) =>
            UploadEndpoint.PostAsync(token, Personal.PublicKey, Personal.EncryptedPrivateKey, Company.PublicKey, Company.EncryptedPrivateKey);

        /// <summary>
        /// The plain private key of each pair that exists, filed under the user's id.
        /// </summary>
        public static List<Tuple<string, string>> PrivateKeys(SecureString password)
        {
            // Only pairs whose Exists is true are included, and both are filed under
            // CurrentUser.Id. For example, a user without company keys gets a single entry.
            var keys = new UserKeys { Password = password };
            return new[] { keys.Personal, keys.Company }.Where(pair => pair.Exists)
                .Select(pair => new Tuple<string, string>(CurrentUser.Id, pair.PlainPrivateKey)).ToList();
        }
    }
}
