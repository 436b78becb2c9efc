// Stand-in for Aspose.Email: the error a store reports, through its callback, for an entry it cannot read.
using System;

namespace Aspose.Email.Exceptions
{
    public delegate void TraversalExceptionsCallback(TraversalAsposeException exception, string itemId);

    public class TraversalAsposeException : Exception
    {
        internal TraversalAsposeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
