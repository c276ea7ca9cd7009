/*
 * Exceptions for reading SPCF data: a base exception that carries a message, and a format error
 * whose message is fixed.
 */
using System;

namespace Daltaria.BackwardCompatibility.Decryption_1._10.Exceptions
{
    public class SpcfReaderException : Exception
    {
        public SpcfReaderException(string message) : base(message) { }
    }

    public class SpcfInvalidFormatException : SpcfReaderException
    {
        public SpcfInvalidFormatException() : base("Niepoprawny format pliku") { }
    }
}
