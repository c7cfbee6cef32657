/*
 * Thrown by the tablespace code when a tablespace has no data file or a name fails the identifier
 * check.
 */
namespace PortretUnlocker2 {
    using System;

    internal class TableSpaceException : Exception {
        public TableSpaceException() {
        }

        public TableSpaceException(string message) : base(message) {
        }

        public TableSpaceException(string message, Exception inner) : base(message, inner) {
        }
    }
}
