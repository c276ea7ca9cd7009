/*
 * Exception thrown by the key-discovery step when no access-list entry in the file matches a
 * supplied key and decrypts with it.
 */
using System;
using System.Runtime.Serialization;

namespace NortaRia.Exceptions
{
    public class AccessDeniedException : Exception
    {
        public AccessDeniedException()
        {
        }

        public AccessDeniedException(string? message) : base(message)
        {
        }

        public AccessDeniedException(string? message, Exception? innerException) : base(message, innerException)
        {
        }

        protected AccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
