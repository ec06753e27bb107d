/*
 * Exception that carries only a message, which is passed straight to the base Exception
 * constructor.
 */
using System;

namespace QuareVex.Shared.Exceptions
{
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }
}
