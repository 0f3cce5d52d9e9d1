/*
 * Exception type that only carries a message string to its base.
 */
using System;

namespace Ixvanix.Common.Exceptions
{
    public class FriendlyException : Exception
    {
        public FriendlyException(string msg) : base(msg)
        {
        }
    }
}
