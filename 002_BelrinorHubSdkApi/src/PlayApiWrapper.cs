using Belrinor.Hub.Sdk.Common;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrinor.Hub.Sdk.Api
{
    /// <summary>
    /// Forwards to one PlayApi instance so download progress subscriptions reach the object that
    /// raises them.
    /// </summary>
    public class PlayApiWrapper
    {
        Settings _settings;

        private PlayApi _api;

        private PlayApiWrapper()
        {}

        /// <summary>
        /// Null settings are rejected at construction, so _api is never null.
        /// </summary>
        public PlayApiWrapper(Settings configSettings)
        {
            _settings = configSettings ?? throw new ArgumentNullException("configSettings");
            _api = new PlayApi(_settings);
        }
        /// <summary>
		/// requests a sharekey for the specified time in seconds
		/// </summary>
		public async Task<string> GetShareKey(string authcode, int contentId, int seconds = 3600, bool permanent = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The defaults here match PlayApi: one hour, not permanent.
            return await _api.GetShareKey(authcode, contentId, seconds, permanent, cancellationToken);
        }

		/// <summary>
		/// downloads a shared content by its sharekey
		/// </summary>
		public async Task <string> DownloadShared(string sharekey = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await _api.DownloadShared(sharekey, cancellationToken);
        }


		/// <summary>
		/// can be used to ask the hub API for a direct download url.
        /// this link can be used in any browser to download a content from the net.
		/// </summary>
		public async Task<Uri> GetDownloadUrl(string authcode, int contentId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await _api.GetDownloadUrl(authcode, contentId, cancellationToken);
		}

		/// <summary>
		/// Starts an asynchronous download
		/// </summary>
		///<exception cref="MxAssetException">When an error occurs while reading the file</exception>
		///<exception cref="MxHubApiException">When an exception occurs while querying the API controller. It contains the HTTP response</exception>
		public async Task Download(string authcode, int hubId, double sizeOnHub, string filePath, string alternateURL = "", object transferedObject = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Failures come from PlayApi: MxHubApiException for web errors, MxAssetException for
            // file errors, TaskCanceledException on cancellation.
            await _api.Download(authcode, hubId, sizeOnHub, filePath, alternateURL, transferedObject, cancellationToken);
        }

        /// <summary>
        /// Handlers are attached directly to the inner PlayApi, so the sender they receive is the
        /// PlayApi, not this wrapper.
        /// </summary>
        public event EventHandler<TransferProgressChangedEventArgs> DownloadProgressChanged
        {
            add { _api.DownloadProgressChanged += value;}
            remove { _api.DownloadProgressChanged -= value; }
        }
    }
}
