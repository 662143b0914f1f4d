/*
 * Bundles the settings for a sync request: the direction data moves between local and online
 * copies, how deep it reaches, a local path, and whether metadata, file content or both are
 * covered.
 */
using System;

namespace Belrinor.Hub.Sdk.Api.Helpers
{
    public class SyncOptions
    {
        public enum Action
        {
            UpdateOnlineFromLocal,
            UpdateLocalFromOnline,
            DontSync
        }

        public enum Depth
        {
            Self,
            Shallow,
            Deep,
            None
        }

        public enum Scope
        {
            MetaData,
            FileContent,
            MetaDataAndFileContent
        }

        public Action SyncAction { get; set; }
        public Depth SyncDepth { get; set; }
        public string LocalPath { get; set; }
        public Scope SyncScope { get; set; }

        /// <summary>
        /// New instances ask for no sync at Self depth, with metadata and file content both in
        /// scope.
        /// </summary>
        public SyncOptions()
        {
            SyncAction = Action.DontSync;
            SyncDepth = Depth.Self;
            // LocalPath starts as an empty string, not null, so it can be read without a null
            // check.
            LocalPath = string.Empty;
            SyncScope = Scope.MetaDataAndFileContent;
        }
    }
}
