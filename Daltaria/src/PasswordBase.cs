using System.Security;
using System.Text;
using Daltaria.Utilities;

namespace Daltaria
{
    /// <summary>
    /// A password kept as a SecureString, with the plain forms its users need.
    /// </summary>
    public class PasswordBase
    {
        public SecureString Secure { get; set; } = new SecureString();

        public string Plain => CryptoUtilities.StringFromSecureString(Secure);

        public byte[] PlainBytesUTF8 => Encoding.UTF8.GetBytes(Plain);

        public byte[] PlainBytesWeb => Encoding.Unicode.GetBytes(Plain);
    }
}
