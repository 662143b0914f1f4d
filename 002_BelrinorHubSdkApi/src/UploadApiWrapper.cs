/*
 * Thin async facade over UploadApi. Each method forwards its arguments unchanged to one UploadApi
 * instance created from the same settings and returns its result, so errors and append URL caching
 * behave exactly as they do in UploadApi. The only change in shape is GetUploadAppendUrl, which
 * converts the returned string to a Uri.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api.Data;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.Common.Helpers;

namespace Belrinor.Hub.Sdk.Api
{
    public class UploadApiWrapper
    {
        private Settings _settings;
        private Uri appendUri;
        private UploadApi _api;

        public UploadApiWrapper(Settings configSettings)
        {
            _settings = configSettings ?? throw new ArgumentNullException(nameof(configSettings));
            // There is one UploadApi per wrapper, so the cached append URL lives as long as this
            // wrapper and is shared by all of its calls.
            _api = new UploadApi(_settings);
        }

        /// <summary>
        /// Private so that the wrapper is never built without settings and an inner client.
        /// </summary>
        private UploadApiWrapper()
        { }

        public async Task<Uri> GetUploadAppendUrl(string authcode, CancellationToken cancellationToken = default)
        {
            // new Uri accepts only an absolute address, so a body holding a bare host name without
            // a scheme throws UriFormatException here.
            return new Uri(await _api.GetUploadAppendUrl(authcode, cancellationToken));
        }

        public async Task<int> Overwrite(string authcode, int hubId, string filePath, CancellationToken cancellationToken = default)
        {
            return await _api.Overwrite(authcode, hubId, filePath, cancellationToken);
        }

        public async Task<int> Create(string authcode, AssetType assetType, string filePath, bool overrideexisting, CancellationToken cancellationToken = default)
        {
            return await _api.Create(authcode, assetType, filePath, overrideexisting, cancellationToken);
        }

        public async Task<Uri> GetAppendUrl(string authcode, CancellationToken cancellationToken = default)
        {
            return await _api.GetAppendUrl(authcode, cancellationToken);
        }

        public async Task<int> Append(string authcode, int contentId, byte[] data, int size = 0, CancellationToken cancellationToken = default)
        {
            return await _api.Append(authcode, contentId, data, size, cancellationToken);
        }

        public async Task<SyncDatesIdResponse> Finalize(string authcode, int contentId, CancellationToken cancellationToken = default)
        {
            return await _api.Finalize(authcode, contentId, cancellationToken);
        }

        public async Task<SyncDatesPathResponse> Thumbnail(string authcode, int contentId, byte[] data, CancellationToken cancellationToken = default)
        {
            return await _api.Thumbnail(authcode, contentId, data, cancellationToken);
        }
    }
}
