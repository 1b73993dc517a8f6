/*
 * Marker exception holding no data; handlers tell it apart by type only.
 */
using System;

namespace evsaNor.Repository.Exceptions
{
    public class ServiceUnavailableException : Exception
    {
        public ServiceUnavailableException()
        {

        }
    }
}
