/*
 * Exception wrapping any failure to open or read a file while HeaderChecker inspects its header;
 * constructors follow the standard exception pattern, including serialization.
 */
namespace Daltaria.Service.FileHeaderChecker.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    internal class HeaderCheckException : Exception
    {
        public HeaderCheckException()
        {
        }

        public HeaderCheckException(string message) : base(message)
        {
        }

        public HeaderCheckException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected HeaderCheckException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
