/*
 * Exception thrown by the directory encryption and decryption services when the input holds no
 * files they would process; its constructors follow the usual exception pattern, including
 * serialization.
 */
namespace Daltaria.Service.DirectorySecurity.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    public class NoDirectoryContentException : Exception
    {
        public NoDirectoryContentException()
        {
        }

        public NoDirectoryContentException(string message) : base(message)
        {
        }

        public NoDirectoryContentException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NoDirectoryContentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
