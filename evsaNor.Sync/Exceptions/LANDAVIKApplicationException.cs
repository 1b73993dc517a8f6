using System;
using evsaNor.Sync.ConstantValues;

namespace evsaNor.Sync.Exceptions
{
    /// <summary>
    /// An application error with its code, as received from the web API or raised by the client.
    /// </summary>
    public class LANDAVIKApplicationException : Exception
    {
        /// <summary>
        /// Codes of internal errors that have no LANDAVIKApplicationError name; the server sends
        /// them by number in the same code field.
        /// </summary>
        public enum eInternalAppError
        {
            GooglePlacesLimit = 1301,
        }

        public LANDAVIKApplicationError InternalErrorCode { get; set; }

        public LANDAVIKApplicationException(string message, LANDAVIKApplicationError code)
            : base(message)
        {
            InternalErrorCode = code;
        }

        public LANDAVIKApplicationException(Exception inner, LANDAVIKApplicationError code)
            : base(inner?.Message, inner)
        {
            InternalErrorCode = code;
        }
    }
}
