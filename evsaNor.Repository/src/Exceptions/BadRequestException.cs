/*
 * Parameterless marker exception; catch sites recognise it by its type alone.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class BadRequestException : Exception
    {
        public BadRequestException()
        {

        }
    }
}
