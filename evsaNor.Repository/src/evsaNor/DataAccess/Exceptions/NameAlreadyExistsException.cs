/*
 * An Exception subclass with no members of its own, so callers can catch it by type.
 */
using System;

namespace evsaNor.DataAccess.Exceptions
{
    public class NameAlreadyExistsException : Exception
    {

    }
}
