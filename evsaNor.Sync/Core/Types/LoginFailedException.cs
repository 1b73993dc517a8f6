using System;

namespace evsaNor.Core.Types
{
    /// <summary>
    /// Logging in to the synchronization service failed.
    /// </summary>
    public class LoginFailedException : Exception
    {
        public LoginFailedException()
        {
        }

        public LoginFailedException(string message) : base(message)
        {
        }
    }
}
