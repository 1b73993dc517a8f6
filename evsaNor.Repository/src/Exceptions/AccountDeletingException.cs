/*
 * Marker exception with no message or data; callers tell it apart by type.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class AccountDeletingException : Exception
    {
        public AccountDeletingException()
        {

        }
    }
}
