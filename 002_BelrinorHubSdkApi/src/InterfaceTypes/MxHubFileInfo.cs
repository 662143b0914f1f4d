/*
 * Holds a file record as the hub describes it: storage blob and thumbnail locations, owner, MIME
 * type and asset kind, size, several timestamps, and attached metadata pairs, collections and
 * keywords.
 */
using Belrinor.Hub.Sdk.Api.Data;
using Belrinor.Hub.Sdk.Api.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class MxHubFileInfo
    {
        public int Id { get; set; }
        public Uri BlobUri { get; set; }
        public string BlobName { get; set; }
        public MxHubUser User { get; set; }
        public string ThumbnailInternalBlobName { get; set; }
        public  Uri ThumbnailInternalBlobUri { get; set; }
        /// <summary>
        /// Version string kept alongside the thumbnail blob name and URI.
        /// </summary>
        public string ThumbnailVersionIdentifier { get; set; }
        public string MimeType { get; set; }
        public AssetType Type { get; set; }
        public DateTime UploadDatetimeUtc { get; set; }
        public DateTime CreationDatetimeUtc { get; set; }
        public DateTime ImportDatetimeUTC { get; set; }
        public DateTime SessionDatetimeUtc { get; set; }
        /// <summary>
        /// A long, so sizes beyond int's 2,147,483,647 limit still fit.
        /// </summary>
        public long Size { get; set; }
        public bool Finalized { get; set; }

        /// <summary>
        /// These arrays stay null unless assigned or filled by deserialization.
        /// </summary>
        public HubContentMetaData[] MetaData { get; set; }
        public HubCollection[] Collections { get; set; }
        public HubKeywords[] Keywords { get; set; }
        /// <summary>
        /// Two sync times are stored separately, one for content and one for data.
        /// </summary>
        public DateTime ContentSyncTimeUtc { get; set; }
        public DateTime DataSyncTimeUtc { get; set; }
    }
}
