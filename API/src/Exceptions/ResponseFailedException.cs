/*
 * Exception type with the four standard constructors: none, message, message with inner exception,
 * and serialization.
 */
using System;

namespace API.Exceptions
{
    public class ResponseFailedException : Exception
    {
        public ResponseFailedException() { }

        public ResponseFailedException(string message) : base(message) { }

        public ResponseFailedException(string message, Exception innerException) :
            base(message, innerException)
        { }

        /// <summary>
        /// Rebuilds the exception from serialized data through the base constructor.
        /// </summary>
        protected ResponseFailedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context
        ) : base(info, context) { }
    }
}
