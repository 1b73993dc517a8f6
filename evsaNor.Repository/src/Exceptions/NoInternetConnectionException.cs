/*
 * Marker exception with an empty constructor; catch blocks rely on its type.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class NoInternetConnectionException : Exception
    {
        public NoInternetConnectionException() { }
    }
}
