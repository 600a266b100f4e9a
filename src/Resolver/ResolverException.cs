/*
 * Exception for resolver failures, carrying a message and optionally the exception that caused it.
 */
using System;

namespace Bratador.Common.Resolver
{
    public class ResolverException : Exception
    {
        public ResolverException(string message) : base(message)
        {
        }

        public ResolverException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
