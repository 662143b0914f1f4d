/*
 * Message-only exception whose own type marks a failed collection-set creation.
 */
using System;

namespace Belrinor.Hub.Sdk.Common.Exceptions
{
    public class CollectionSetCreationException : Exception
    {
        public CollectionSetCreationException(string message) : base(message)
        {
        }
    }
}
