/*
 * Exception type that passes a message to its base and adds nothing.
 */
using System;

namespace Ixvanix.Common.Exceptions
{
    public class UiException : Exception
    {
        public UiException(string msg) : base(msg)
        {
        }
    }
}
