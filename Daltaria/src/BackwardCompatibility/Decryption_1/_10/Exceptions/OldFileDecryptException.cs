/*
 * Internal exception that OldFileDecryptor.DecryptFile throws on any failure, carrying only the
 * original message; the four constructors follow the standard exception pattern, the protected one
 * serving runtime serialization.
 */
using System;

namespace Daltaria.BackwardCompatibility.Decryption_1._10.Exceptions
{
    class OldFileDecryptException : Exception
    {
        public OldFileDecryptException()
        {
        }

        public OldFileDecryptException(string message)
            : base(message)
        {
        }

        public OldFileDecryptException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected OldFileDecryptException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
