/*
 * Marker exception carrying no message; handlers distinguish it only by type.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class IncorrectEmailAddressException : Exception
    {
        public IncorrectEmailAddressException()
        {

        }
    }
}
