/*
 * Exception for operations that need network access; the parameterless form supplies a default
 * message about web requests.
 */
using System;

namespace BrideTia.WP7.Toolkit
{
    public class InternetConnectionRequiredException : Exception
    {
        public InternetConnectionRequiredException()
            : base("Internet connection is required to perform Web Requests.")
        { }

        public InternetConnectionRequiredException(string message)
            : base(message)
        { }
    }
}
