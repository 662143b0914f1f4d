/*
 * Describes a delete request: where to delete (local, online, both or nowhere) and, for the local
 * side, flag bits for removing the file and cleaning up folders.
 */
using System;

namespace Belrinor.Hub.Sdk.Api.Helpers
{
    public class DeleteOptions
    {
        public enum Action
        {
            DeleteLocal,
            DeleteOnline,
            DeleteLocalAndOnline,
            None
        }

        /// <summary>
        /// Flags combine bitwise, e.g. DeleteFile | CleanupFolders gives 0x0003.
        /// </summary>
        [Flags]
        public enum LocalOptions : Int16
        {
            None = 0,
            DeleteFile = 0x0001,
            CleanupFolders = 0x0002
        }
        public Action DeleteAction { get; set; }
        public LocalOptions Options { get; set; }
        /// <summary>
        /// A new instance deletes nothing yet already has CleanupFolders on and DeleteFile off.
        /// </summary>
        public DeleteOptions()
        {
            DeleteAction = Action.None;
            Options = LocalOptions.CleanupFolders;
        }
    }
}
