/*
 * Thrown by CResult.ThrowIfError with the recorded ErrorMessage as its message.
 */
namespace SELDAREX_Database
{
    using System;

    public class CSeldarexException : Exception
    {
        public CSeldarexException(string message) : base(message)
        {
        }
    }
}
