/*
 * Empty marker exception; its type is the only information it conveys.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class InternalServerErrorException : Exception
    {
        public InternalServerErrorException()
        {

        }
    }
}
