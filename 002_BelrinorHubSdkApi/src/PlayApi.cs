/*
 * Calls the hub's Play endpoints to issue share keys, fetch shared content by key, resolve a
 * direct download URL and stream a content file to disk. Each call builds a new RestClient and
 * request against the ApiHostName from settings. Download does its transfer inside the web-request
 * callback and reports fractional progress through DownloadProgressChanged. It keeps any errors in
 * local variables until the request finishes, so they are thrown on the caller's task.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api.Converters;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;
using Newtonsoft.Json;
using RestSharp;

namespace Belrinor.Hub.Sdk.Api
{
    public class PlayApi
    {
		Settings _settings;

		private PlayApi()
		{ }

		public PlayApi(Settings configSettings) 
		{
			_settings = configSettings ?? throw new ArgumentNullException(nameof(configSettings));
        }

		public async Task<string> GetShareKey(string authcode, int contentId, int seconds = 3600, bool permanent = false, CancellationToken cancellationToken = default(CancellationToken))
		{
			var uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Play/generatesharekey/"+contentId, _settings.ApiHostName);

			var client = new RestClient
			{
			};

			var request = new RestRequest(uri.ToString())
			{
				Method = Method.POST
			};

			// Both query values use ToString, so permanent is sent as "True" or "False" and
			// seconds as plain digits, for example "3600".
			request.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("seconds", seconds.ToString())
				.AddQueryParameter("permanent",permanent.ToString());

			var response = await client.ExecuteAsync(request, cancellationToken);


			// The raw body is the share key. A 200 reply with an empty body still counts as an
			// error.
			if (response.StatusCode == HttpStatusCode.OK)
			{
				if (string.IsNullOrEmpty(response.Content))
				{
					throw new MxHubApiException(response, "Url is not valid");
				}
				return response.Content;
			}
			throw new MxHubApiException(response, response.Content);
		}

		/// <summary>
		/// No authorization header is sent; the share key in the path is all the endpoint gets. A
		/// null key makes the path end in "downloadshared/".
		/// </summary>
		public async Task <string> DownloadShared(string sharekey = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Play/downloadshared/"+sharekey, _settings.ApiHostName);

			var client = new RestClient
			{
			};

			var request = new RestRequest(uri.ToString())
			{
				Method = Method.GET
			};		
			

			var response = await client.ExecuteAsync(request, cancellationToken);
			switch (response.StatusCode) 
			{
			case HttpStatusCode.OK: 
			{			
				return response.Content;
			}      
		
			case 0: // in case of no hub connection
				{
					throw new MxHubConnectionException(response, $"Could not connect to {uri}. Check your internet connection.");
				}
			default: // hub api exceptions
				{
					throw new MxHubApiException(response, "");
				}
			}
		}

		public async Task<Uri> GetDownloadUrl(string authcode, int contentId, CancellationToken cancellationToken = default(CancellationToken))
		{
			var uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Play/downloadurl/" + contentId, _settings.ApiHostName);

			var client = new RestClient
			{
			};

			var request = new RestRequest(uri.ToString())
			{
				Method = Method.GET
			};

			request.AddHeader("Authorization", "Bearer " + authcode);


			var response = (await client.ExecuteAsync(request, cancellationToken)) as RestResponse;
			if (response.StatusCode == HttpStatusCode.OK)
			{
				if (string.IsNullOrEmpty(response.Content))
				{
					throw new MxHubApiException(response, "Url is not valid");
				}
				// The body is a JSON-encoded string, so it is deserialized to remove the quotes
				// before it is built into a Uri.
				var url =  new UriBuilder(JsonConvert.DeserializeObject<string>(response.Content));	

				return url.Uri;
			}
			throw new MxHubApiException(response, response.Content);
		}

		/// <summary>
		/// Starts an asynchronous download
		/// </summary>
		/// <param name="authcode">authorization code</param>
		/// <param name="hubId">hub content id</param>
		///<exception cref="MxAssetException">When an error occurs while reading the file</exception>
		///<exception cref="MxHubApiException">When an exception occurs while querying the API controller. It contains the HTTP response</exception>
		public async Task Download(string authcode, int hubId, double sizeOnHub, string filePath, string alternateURL = "", object transferedObject = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = null;
			// With no alternateURL the standard download endpoint for hubId is used; otherwise the
			// given URL is used, and the bearer header is still sent to it.
			if (String.IsNullOrEmpty(alternateURL))
			{
                uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Play/download/" + hubId, _settings.ApiHostName);
            }
            else
            {
                uri = new UriBuilder(alternateURL).Uri;
            }
            

			var client = new RestClient
			{
			};

			// The callback closes over this counter, and it grows across every chunk, so progress
			// is cumulative for the whole file.
			long totalRead = 0;
			// One size serves as both the read buffer length and the file stream's buffer.
			int bufferSize = 1048576;	// one MB

			// Exceptions raised inside the web-request callback are caught there, so they are
			// stored here and rethrown after the task completes.
			MxHubApiException hubException = null;
			MxAssetException assetException = null;

			await Task.Run(async () =>
                   {                       
                       
                       var request = new RestRequest(uri.ToString())
                       {
                           Method = Method.GET
                       };

                       request.AddHeader("Authorization", "Bearer " + authcode);

                       var progressEventArgs = new TransferProgressChangedEventArgs(transferedObject);
                       // The callback gets the underlying web request and calls GetResponse on it
                       // itself, so the whole body is copied to the file when ExecuteAsync below
                       // runs this configuration step.
                       client.ConfigureWebRequest((s) =>
                       {
                           System.IO.Stream inputStream = null;
                           System.IO.Stream outputStream = null;
						   try
                           {
                               using(var response = s.GetResponse())
                               {
                                   // If cancellation was already requested, no file is created or
                                   // truncated.
                                   if (response!=null && !cancellationToken.IsCancellationRequested)
                                   {
                                       // FileMode.Create overwrites an existing file, and
                                       // FileShare.None blocks other access while it is being
                                       // written.
                                       outputStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, bufferSize, true);
                                       inputStream = response.GetResponseStream();

                                       var buffer = new byte[bufferSize];
                                       int read = 0;
                                       while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                                       {                                           
                                           totalRead += read;
                                           outputStream.Write(buffer, 0, read);
                                           // Progress is a fraction: 524288 bytes read of a
                                           // sizeOnHub of 1048576 gives 0.5. A sizeOnHub of 0
                                           // gives infinity, because this is double division.
                                           progressEventArgs.Progress = totalRead / (double)sizeOnHub;                                           
                                           // Raised once per chunk on the background thread, with
                                           // the same args object reused each time.
                                           DownloadProgressChanged?.Invoke(this, progressEventArgs);
                                           
                                           // Cancellation is checked only after a chunk is
                                           // written, so up to one buffer lands after the request,
                                           // and the partial file stays on disk.
                                           if (cancellationToken.IsCancellationRequested)
                                           {
                                               read = 0;
                                               GC.Collect();
                                               break;
                                           }                                           
                                       }
                                   }
                               }
                               return;
                           }
                           catch (WebException webException)
                           {
                               // A WebException from GetResponse or the read, such as an error
                               // status or a network failure, becomes a hub exception with an
                               // empty message.
                               hubException = new MxHubApiException(webException, "");
                               return;
                           }
                           catch (Exception ex)
                           {
                               assetException = new MxAssetException(ex.Message, ex);
                               return;
							}
							finally
                           {
                               // The streams are closed on every exit path, including errors and
                               // cancellation.
                               if (inputStream != null)
                                   inputStream.Close();
                               if (outputStream != null)
                                   outputStream.Close();
                           }
                       });
					   await client.ExecuteAsync(request, cancellationToken);
				   });
            
			// Errors are checked in order: a hub error wins over an asset error, and cancellation
			// is reported last, as TaskCanceledException.
			if (hubException != null) throw hubException;
			if (assetException != null) throw assetException;
			if (cancellationToken.IsCancellationRequested) throw new System.Threading.Tasks.TaskCanceledException();
        }

		public event EventHandler<TransferProgressChangedEventArgs> DownloadProgressChanged;
    }
}
