using System;
using System.Runtime.Serialization;

namespace NortaRia.Exceptions
{
    /// <summary>
    /// Thrown when the first four bytes of a file are not Constants.FileHeader.
    /// </summary>
    public class ViolatedFileHeaderException : Exception
    {
        public ViolatedFileHeaderException()
        {
        }

        public ViolatedFileHeaderException(string? message) : base(message)
        {
        }

        public ViolatedFileHeaderException(string? message, Exception? innerException) : base(message, innerException)
        {
        }

        protected ViolatedFileHeaderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
