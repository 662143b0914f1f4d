using System;

namespace Belrinor.Hub.Sdk.Api.ResponseTypes
{
    // Completely mapping api response would make no sense as the api would have to use the whole asset type.
    // so dates map directly instead.
    public class SyncDatesPathResponse
    {
        /// <summary>
        /// Path returned by the thumbnail upload, together with the sync dates.
        /// </summary>
        public string Path;
        public DateTime ContentSyncTime;
        public DateTime DataSyncTime;
    }
}
