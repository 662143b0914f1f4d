/*
 * Message-only exception whose type marks a folder that is not empty.
 */
using System;

namespace Belrinor.Hub.Sdk.Common.Exceptions
{
    public class FolderNotEmptyException : Exception
    {
        public FolderNotEmptyException(string message) : base(message)
        {
        }
    }
}
