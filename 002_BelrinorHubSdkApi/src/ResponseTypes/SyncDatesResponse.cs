using System;

namespace Belrinor.Hub.Sdk.Api.ResponseTypes
{
    // Completely mapping api response would make no sense as the api would have to use the whole asset type.
    // so dates map directly instead.
    public class SyncDatesResponse
    {
        /// <summary>
        /// Holds only the two sync timestamps from a response.
        /// </summary>
        public DateTime ContentSyncTime;

        public DateTime DataSyncTime;
    }
}
