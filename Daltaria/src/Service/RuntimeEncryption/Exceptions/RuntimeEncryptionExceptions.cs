using System;

namespace Daltaria.Service.RuntimeEncryption.Exceptions
{
    /// <summary>
    /// No process was started that could be waited for.
    /// </summary>
    public class DefaultApplicationClosureAwaitException : Exception { }

    public class UserAbortAwaitException : Exception { }

    public class FileEncryptException : Exception
    {
        public FileEncryptException(string message) : base(message) { }
    }

    public class FileDeleteException : Exception
    {
        public FileDeleteException(string message) : base(message) { }
    }
}
