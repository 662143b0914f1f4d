/*
 * Exception pairing a message with an inner cause, so the original error stays reachable.
 */
using System;

namespace Belrinor.Hub.Sdk.Common.Exceptions
{
    public class MxAssetException : Exception
    {
        public MxAssetException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
