/*
 * Holds a user ID with an RSA key pair stored as XML strings and converts it to and from JSON
 * through Newtonsoft.Json. CreateNewLocalKey generates a 4096-bit pair; the private XML string
 * includes the private parameters.
 */
namespace Daltaria.Service.NoAccountSend.DataTypes
{
    using System.Security.Cryptography;
    using JsonNet = Newtonsoft.Json.JsonConvert;

    internal class LocalKey
    {
        public string UserID { get; set; }
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }

        public LocalKey(string user_id, string public_key, string private_key)
        {
            this.UserID = user_id;
            this.PublicKey = public_key;
            this.PrivateKey = private_key;
        }

        public string ToJson()
        {
            return JsonNet.SerializeObject(this);
        }

        public static LocalKey FromJson(string value)
        {
            return JsonNet.DeserializeObject<LocalKey>(value);
        }

        public static LocalKey CreateNewLocalKey(string user_id)
        {
            using (RSACryptoServiceProvider csp = new RSACryptoServiceProvider(4096))
            {
                try
                {
                    return new LocalKey(user_id: user_id, public_key: csp.ToXmlString(includePrivateParameters: false), private_key: csp.ToXmlString(includePrivateParameters: true));
                }
                finally
                {
                    // Set in finally so that disposing the provider does not leave the generated
                    // key in the key container store.
                    csp.PersistKeyInCsp = false;
                }
            }
        }
    }
}
