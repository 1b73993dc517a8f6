/*
 * Parameterless exception without message; it is identified purely by its type.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class PasswordToShortException : Exception
    {
        public PasswordToShortException()
        {

        }
    }
}
