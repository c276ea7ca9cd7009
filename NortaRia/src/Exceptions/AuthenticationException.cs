using System;
using System.Runtime.Serialization;

namespace NortaRia.Exceptions
{
    /// <summary>
    /// Thrown when the key table cannot be read or when the backend reports a bad tag or bad AAD.
    /// </summary>
    public class AuthenticationException : Exception
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string? message) : base(message)
        {
        }

        public AuthenticationException(string? message, Exception? innerException) : base(message, innerException)
        {
        }

        protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
