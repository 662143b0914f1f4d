/*
 * Client for a chunked upload protocol over REST with bearer authentication. Create announces a
 * local file by its metadata, or Overwrite targets an existing content id, and either returns the
 * content id that Append, Finalize and Thumbnail then take. Append posts raw byte chunks to a
 * separate append URL, which GetAppendUrl fetches once and keeps in appendUri for the life of the
 * instance. Every call builds its own RestClient and turns any non-OK status into
 * MxHubApiException. GetAppendUrl also maps a zero status, meaning no response arrived, to
 * MxHubConnectionException.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api.Converters;
using Belrinor.Hub.Sdk.Api.Data;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;
using RestSharp;

namespace Belrinor.Hub.Sdk.Api
{
    public class UploadApi
    {
        private Settings _settings;
        /// <summary>
        /// Cached append endpoint. The first successful GetAppendUrl sets it, and every later call
        /// reuses it whichever auth code is passed.
        /// </summary>
        private Uri appendUri;

        public UploadApi(Settings configSettings)
        {
            _settings = configSettings ?? throw new ArgumentNullException(nameof(configSettings));
        }

        /// <summary>
        /// Private so that every instance is built with settings.
        /// </summary>
        private UploadApi()
        { }

        /// <summary>
        /// Posts to the appendurl endpoint and returns the raw body string unchanged. An empty body
        /// throws even when the status is OK.
        /// </summary>
        public async Task<string> GetUploadAppendUrl(string authcode, CancellationToken cancellationToken = default)
        {
            Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Upload/big/appendurl", _settings.ApiHostName);
            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.POST
            };
            _ = request.AddHeader("Authorization", "Bearer " + authcode);
            IRestResponse response = await client.ExecuteAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, response.Content);
            }

            return string.IsNullOrEmpty(response.Content) ? throw new MxHubApiException(response, "Url is not valid") : response.Content;
        }

        public async Task<int> Overwrite(string authcode, int hubId, string filePath, CancellationToken cancellationToken = default)
        {
            Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Upload/big/overwrite", _settings.ApiHostName);
            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.POST
            };
            // The file length is read from disk, so filePath must name an existing local file. The
            // server receives the size here but no file bytes.
            _ = request.AddHeader("Authorization", "Bearer " + authcode).AddQueryParameter("contentid", hubId.ToString()).AddQueryParameter("filelength", new FileInfo(filePath).Length.ToString());
            IRestResponse response = await client.ExecuteAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, response.Content);
            }

            int returnId = -1;
            // The body may be a quoted number: "42" in quotes trims and parses to 42. A
            // non-numeric body or -1 throws instead of returning.
            return !int.TryParse(response.Content.Trim('"'), out returnId) || returnId == -1 ? throw new MxHubApiException(response, "API Request returned invalid data.") : returnId;
        }

        public async Task<int> Create(string authcode, AssetType assetType, string filePath, bool overrideexisting, CancellationToken cancellationToken = default)
        {
            Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Upload/big/create", _settings.ApiHostName);
            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.POST
            };
            // Sends file metadata only: the name, the MIME type from the extension, the size, the
            // overwrite flag, the file creation time and the current time as UTC ticks, a fixed
            // category, and the asset type's integer value.
            _ = request.AddHeader("Authorization", "Bearer " + authcode).AddQueryParameter("filename", Path.GetFileName(filePath)).AddQueryParameter("mimeType", FileHelper.GetMimeType(Path.GetExtension(filePath))).AddQueryParameter("filelength", new FileInfo(filePath).Length.ToString()).AddQueryParameter("overrideexisting", overrideexisting.ToString()).AddQueryParameter("creationDateTimeTicks", File.GetCreationTimeUtc(filePath).Ticks.ToString()).AddQueryParameter("sessionDateTimeTicks", DateTime.UtcNow.Ticks.ToString()).AddQueryParameter("category", "mx/media").AddQueryParameter("assetType", ((int)assetType).ToString());
            IRestResponse response = await client.ExecuteAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, response.Content);
            }

            int returnId = -1;
            return !int.TryParse(response.Content.Trim('"'), out returnId) || returnId == -1 ? throw new MxHubApiException(response, "API Request returned invalid data.") : returnId;
        }

        public async Task<Uri> GetAppendUrl(string authcode, CancellationToken cancellationToken = default)
        {
            // Only the first call reaches the server. Later calls return the stored URI without
            // sending a request.
            if (appendUri != null)
            {
                return appendUri;
            }

            RestClient client = new();
            Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Upload/big/appendurl", _settings.ApiHostName);
            RestRequest request = new(uri)
            {
                Method = Method.GET
            };
            _ = request.AddHeader("Authorization", "Bearer " + authcode);
            RestResponse response = await client.ExecuteAsync(request, cancellationToken) as RestResponse;
            // A zero status means no HTTP response came back at all, so it is reported as a
            // connection failure rather than an API error.
            if (response.StatusCode == default(HttpStatusCode))
            {
                throw new MxHubConnectionException(response, $"Could not connect to {uri}. Check your internet connection.");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, response.ToString());
            }

            // The body holds the address without a scheme, so https is prefixed after the
            // surrounding quotes are stripped.
            appendUri = new UriBuilder("https://" + response.Content.Trim('"')).Uri;
            return appendUri;
        }

        public async Task<int> Append(string authcode, int contentId, byte[] data, int size = 0, CancellationToken cancellationToken = default)
        {
            // Resolves through the cache, so only the first Append on an instance pays for the URL
            // lookup.
            Uri uri = await GetAppendUrl(authcode, cancellationToken);

            byte[] subzeroData = null;
            bool subsizing = false;
            // A size from 1 to data.Length - 1 sends only the leading bytes: with 4096 bytes of
            // data and a size of 1000, bytes 0 to 999 are posted. A size of 0, a negative size, or
            // one at least the array length sends the whole buffer.
            if (size < data.Length && size > 0)
            {
                subsizing = true;
                subzeroData = new byte[size];
                Buffer.BlockCopy(data, 0, subzeroData, 0, size);
            }

            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.POST
            };
            _ = request.AddHeader("Authorization", "Bearer " + authcode)
                .AddParameter("application/octet-stream", subsizing ? subzeroData : data, ParameterType.RequestBody)
                .AddQueryParameter("contentid", contentId.ToString());
            IRestResponse response = await client.ExecuteAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, "");
            }

            int returnId = -1;
            // The server echoes the content id. Any other value, including -1, is treated as a
            // failed chunk.
            return !int.TryParse(response.Content.Trim('"'), out returnId) || returnId == -1 || returnId != contentId
                ? throw new MxHubApiException(response, "API Request returned invalid data.")
                : returnId;
        }

        public async Task<SyncDatesIdResponse> Finalize(string authcode, int contentId, CancellationToken cancellationToken = default)
        {
            Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Upload/big/finalize_syncdatesresponse", _settings.ApiHostName);
            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.POST
            };
            _ = request.AddHeader("Authorization", "Bearer " + authcode)
                .AddQueryParameter("contentid", contentId.ToString());
            IRestResponse response = await client.ExecuteAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, "");
            }

            // The body is parsed as JSON after the quotes are trimmed. A null result, an Id of -1,
            // or an Id other than contentId all throw.
            SyncDatesIdResponse responseObj = JsonParseConvert<SyncDatesIdResponse>.Parse(response.Content.Trim('"'));
            return (responseObj == null || responseObj.Id == -1 || responseObj.Id != contentId) ? throw new MxHubApiException(response, "API Request returned invalid data.") : responseObj;
        }

        public async Task<SyncDatesPathResponse> Thumbnail(string authcode, int contentId, byte[] data, CancellationToken cancellationToken = default)
        {
            // Unlike the other calls, the content id travels in the path rather than in a query
            // parameter.
            Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Upload/thumb_syncdatesresponse/" + contentId.ToString(), _settings.ApiHostName);
            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.POST
            };
            _ = request.AddHeader("Authorization", "Bearer " + authcode)
                .AddParameter("application/octet-stream", data, ParameterType.RequestBody)
                .AddQueryParameter("mimeType", "application/octet-stream");
            IRestResponse response = await client.ExecuteAsync(request, cancellationToken);

            // The parsed result is returned without any check of its Path or dates.
            return response.StatusCode != HttpStatusCode.OK
                ? throw new MxHubApiException(response, response.ToString())
                : JsonParseConvert<SyncDatesPathResponse>.Parse(response.Content.Trim('"'));
        }
    }
}
