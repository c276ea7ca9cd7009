using System;
using System.Runtime.Serialization;

namespace NortaRia.Exceptions
{
    /// <summary>
    /// Thrown when the version in the file head is not one of the Constants file versions.
    /// </summary>
    public class InvalidFileVersionException : Exception
    {
        public InvalidFileVersionException()
        {
        }

        public InvalidFileVersionException(string? message) : base(message)
        {
        }

        public InvalidFileVersionException(string? message, Exception? innerException) : base(message, innerException)
        {
        }

        protected InvalidFileVersionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
