using System;

namespace Belrinor.Hub.Sdk.Common.Exceptions
{
    /// <summary>
    /// Carries a message only; no inner exception or response is kept.
    /// </summary>
    public class RemoveAssetException : Exception
    {
        public RemoveAssetException(string message) : base(message)
        {
        }
    }
}
