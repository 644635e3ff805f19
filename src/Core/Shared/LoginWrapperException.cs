/*
 * Exception that carries a list of error texts and the exception that caused them. The
 * parameterless base constructor runs, so Message is the default text and InnerException stays
 * null. The cause is held only in OriginalException.
 */
using System;
using System.Collections.Generic;

namespace NordeRex.Core.Shared
{
    public class LoginWrapperException : Exception
    {
        public LoginWrapperException(List<string> errors, Exception originalException)
        {
            Errors = errors;
            OriginalException = originalException;
        }
        public List<string> Errors { get; set; }
        public Exception OriginalException { get; set; }
    }
}
