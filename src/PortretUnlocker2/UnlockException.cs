/*
 * Thrown by the unlock code when a user has no DBA_USERS row or no password in SYS.USER$.
 */
namespace PortretUnlocker2 {
    using System;

    internal class UnlockException : Exception {
        public UnlockException() {
        }

        public UnlockException(string message) : base(message) {
        }

        public UnlockException(string message, Exception inner) : base(message, inner) {
        }
    }
}
