using System;

namespace PortretUnlocker2
{
    /// <summary>
    /// Raised when alias handling fails. The three constructors follow the usual exception pattern.
    /// </summary>
    class AliasException : Exception
    {
        public AliasException()
        {
        }

        public AliasException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException so its stack trace survives the rethrow.
        /// </summary>
        public AliasException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
