using System;

namespace Belrinor.Hub.Sdk.Api.ResponseTypes
{
    // Completely mapping api response would make no sense as the api would have to use the whole asset type.
    // so dates map directly instead.
    public class SyncDatesIdResponse
    {
        /// <summary>
        /// Mapped by field name from the finalize response. It must equal the content id that was
        /// sent.
        /// </summary>
        public int Id;
        public DateTime ContentSyncTime;
        public DateTime DataSyncTime;
    }
}
