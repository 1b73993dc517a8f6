/*
 * Thrown by Database.Connection when it is read before Init.
 */
using System;

namespace evsaNor.DataAccess.Exceptions
{
    public class DatabaseNotInitException : Exception
    {

    }
}
