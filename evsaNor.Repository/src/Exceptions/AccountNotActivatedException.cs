/*
 * Marker exception without message or data; only its type carries meaning.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class AccountNotActivatedException : Exception
    {
        public AccountNotActivatedException() { }
    }
}
