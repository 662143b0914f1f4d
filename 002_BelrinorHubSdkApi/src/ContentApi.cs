/*
 * Wraps the hub's HTTP API for content items, keywords, collections and collection sets. Each
 * public method builds one endpoint URL from the configured host, sends a single
 * bearer-authenticated request through a new RestClient, and maps the status code to a result or
 * an exception. The only shared state is the Settings passed to the constructor, which supplies
 * the API host, an optional local host and port that some collection and collection-set calls
 * switch to, and the subscription key used by the share-link calls. Results come back as raw JSON
 * strings, parsed SyncDatesResponse objects, integer ids, absolute URIs or nothing. Status 0
 * raises MxHubConnectionException and other non-OK statuses raise MxHubApiException, except that
 * the keyword methods raise MxHubApiException for every non-OK status and DownloadThumbnail
 * returns null for non-OK statuses other than 0.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using RestSharp;
using RestSharp.Authenticators;

using Belrinor.Hub.Sdk.Api.Converters;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.Api.Data;
using Belrinor.Hub.Sdk.Api.Helpers;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;
using EnumerationOptions = Belrinor.Hub.Sdk.Api.Helpers.EnumerationOptions;


namespace Belrinor.Hub.Sdk.Api
{
	public class ContentApi
	{
		/// <summary>
		/// Set once by the public constructor and read on every call for host names, the local-host
		/// override and the subscription key; because it holds a reference, later changes to that
		/// object's properties are picked up by the next request.
		/// </summary>
		private Settings _settings;

		/// <summary>
		/// Being private, this constructor keeps outside code from creating an instance without
		/// settings.
		/// </summary>
		private ContentApi() { }

		public ContentApi(Settings configSettings)
		{
			// A null settings object is rejected here, so every method can read _settings without
			// a null check of its own.
			_settings = configSettings ?? throw new ArgumentNullException(nameof(configSettings));
		}

		/// <summary>
		/// Returns the response body unparsed, leaving the JSON to the caller; the id is appended
		/// to the path as decimal text, so id 15 requests .../getinfo/15.
		/// </summary>
		public async Task<string> GetContentInfo(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/getinfo/" + id, _settings.ApiHostName);

			// Each method builds its own RestClient, so no client configuration carries over from
			// one call to the next.
			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				// RestSharp leaves the status at 0 when no HTTP reply was received, such as on a
				// failed connection, so that case is reported as a connection problem rather than
				// as an API error.
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					return response.Content;
			}

			// Every other status, 4xx and 5xx included, falls out of the switch to here, and the
			// exception is given the full response for the caller to inspect.
			throw new MxHubApiException(response);
		}

		/// <summary>
		/// Completes without a value on 200; success is judged only by the status code, and the
		/// body is ignored.
		/// </summary>
		public async Task Delete(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/delete/" + id, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response);
			}
		}

		/// <summary>
		/// Unlike its neighbours, this builds the request from the Uri object itself rather than
		/// from its string form; on 200 the body is returned raw.
		/// </summary>
		public async Task<string> GetStorageInfo(string authcode, CancellationToken cancellationToken = default(CancellationToken))
		{
			RestClient client = new RestClient();
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/storageinfo/", _settings.ApiHostName);

			RestRequest request = new RestRequest(uri);
			request.Method = Method.GET;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = await client.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					return response.Content;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Fetches one page of content items in the fixed category "mx/media". sortBy and sorting
		/// go out as their numeric enum values, so a member with value 2 is sent as sortBy=2,
		/// whereas GetCollectionPage and GetCollectionSetPage send enum names. parentCollectionId
		/// defaults to -1 and is then sent literally as "-1".
		/// </summary>
		public async Task<string> GetContentPage(string authcode, int page, int pagesize,
			CancellationToken cancellationToken = default(CancellationToken),
			ContentSortBy sortBy = ContentSortBy.NONE, ContentSorting sorting = ContentSorting.ASC, int parentCollectionId = -1,
			EnumerationOptions options = null)
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/getcontentpagesorted", _settings.ApiHostName);
			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("page", page.ToString())
				.AddQueryParameter("pagesize", pagesize.ToString())
				.AddQueryParameter("category", "mx/media")
				.AddQueryParameter("sortBy", ((int)sortBy).ToString())
				.AddQueryParameter("sorting", ((int)sorting).ToString())
				.AddQueryParameter("parentCollectionId", parentCollectionId.ToString())
			;

			// enumscope is added only when options are supplied; with null options the query
			// carries no enumscope key at all.
			if (options != null)
				request.AddQueryParameter("enumscope", ((int)options.EnumScope).ToString());

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					return response.Content;
			}

			throw new MxHubApiException(response);
		}

		/// <summary>
		/// Saves the thumbnail bytes for one content item to thumbnailPath and returns a file Uri
		/// for it. thumbnailPath must be an absolute path, since new Uri on a relative path throws
		/// UriFormatException.
		/// </summary>
		public async Task<Uri> DownloadThumbnail(string authcode, int hubContentId, string thumbnailPath, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The cache subfolder is created before any request, so it exists even when the
			// download fails, and CreateDirectory does nothing if it is already there; the file
			// itself is written to thumbnailPath as given, which need not lie inside this folder.
			Directory.CreateDirectory(Path.Combine(Globals.ThumbnailCachePath, "online"));

			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/thumb/" + hubContentId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					// File.Create truncates an existing file, so a thumbnail already stored at the
					// same path is replaced by the new bytes; the using block closes the stream
					// before the Uri is built.
					using (var fileStream = File.Create(thumbnailPath))
					{
						await fileStream.WriteAsync(response.RawBytes, 0, response.RawBytes.Length);
					}
					return new Uri(thumbnailPath);
			}

			// we will not throw an exception here.
			// Because we might not have available thumbnails for all formats. mp3 for example.
			return null;
		}

		/// <summary>
		/// Sets one custom metadata entry. The key travels in the query string and the value as a
		/// text/plain request body, so the value is not placed in the address.
		/// </summary>
		public async Task<SyncDatesResponse> SetMetaData(string authcode, int id, HubContentMetaData newMetaData, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/setcustommetadata_syncdatesresponse/" + id, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddParameter("text/plain", newMetaData.Value, ParameterType.RequestBody)
				.AddQueryParameter("key", newMetaData.Key)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					// Trim removes every leading and trailing double quote before parsing, so a
					// body such as "{...}" wrapped in quotes reaches the parser as {...}; quotes
					// inside the text are left untouched.
					return JsonParseConvert<SyncDatesResponse>.Parse(response.Content.Trim('"'));
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Same response handling as SetMetaData, but with no body or query: only the id in the
		/// path selects what is cleared.
		/// </summary>
		public async Task<SyncDatesResponse> ClearMetaData(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/clearcustommetadata_syncdatesresponse/" + id, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					return JsonParseConvert<SyncDatesResponse>.Parse(response.Content.Trim('"'));
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// When LocalApiHostName is set, the request goes to that host and LocalApiHostPort
		/// instead, using the path without the v0/ prefix; a null or empty name keeps the default
		/// ApiHostName.
		/// </summary>
		public async Task RenameCollection(string authcode, int id, string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Collection/rename/" + id, _settings.ApiHostName);

			if (!string.IsNullOrEmpty(_settings.LocalApiHostName))
			{
				uri = ApiHelpers.GetEndpointBaseUrl("api/Collection/rename/" + id, _settings.LocalApiHostName, _settings.LocalApiHostPort);
			}

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("name", name)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Returns the integer the server sends back for the new keyword. Status 0 is not handled
		/// separately here, so a failed connection surfaces as MxHubApiException, like any other
		/// non-OK reply.
		/// </summary>
		public async Task<int> CreateKeyword(string authcode, string keyword, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/createkeyword/", _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("keyword", keyword)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			if (response.StatusCode == HttpStatusCode.OK)
				return JsonConvert.DeserializeObject<int>(response.Content);

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Attaches a keyword to one content item and returns the parsed SyncDatesResponse, with
		/// the same quote trimming as SetMetaData.
		/// </summary>
		public async Task<SyncDatesResponse> AddKeyword(string authcode, int contentId, string keyword, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/addkeyword_syncdatesresponse/" + contentId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("keyword", keyword)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			if (response.StatusCode == HttpStatusCode.OK)
				return JsonParseConvert<SyncDatesResponse>.Parse(response.Content.Trim('"'));

			throw new MxHubApiException(response, response.ToString());
		}

		public async Task<string> GetKeywords(string authcode, int contentId = 0, CancellationToken cancellationToken = default(CancellationToken))
		{
			// A positive contentId is appended to the path, so 7 gives .../getkeywords/7; 0 (the
			// default) or a negative id leaves the path ending at getkeywords/ with no id.
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/getkeywords/" + (contentId > 0 ? contentId.ToString() : ""), _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			if (response.StatusCode == HttpStatusCode.OK)
				return response.Content;

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Completes on 200 and throws MxHubApiException on any other status, 0 included.
		/// </summary>
		public async Task DeleteKeyword(string authcode, string keyword, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/deletekeyword/", _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("keyword", keyword)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			if (response.StatusCode == HttpStatusCode.OK)
				return;

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Takes only the content id and names no keyword; the parsed SyncDatesResponse is returned
		/// as in AddKeyword.
		/// </summary>
		public async Task<SyncDatesResponse> RemoveKeywords(string authcode, int contentId, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Content/removekeywords_syncdatesresponse/" + contentId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			if (response.StatusCode == HttpStatusCode.OK)
				return JsonParseConvert<SyncDatesResponse>.Parse(response.Content.Trim('"'));

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Lists one page of collections. sortBy and sorting are sent by enum name through
		/// ToString, not by number as in GetContentPage; page defaults to 1 and pagesize to 100.
		/// The local-host override applies as in RenameCollection.
		/// </summary>
		public async Task<string> GetCollectionPage(string authcode, int page = 1, int pagesize = 100, CancellationToken cancellationToken = default(CancellationToken), ContentSortBy sortBy = ContentSortBy.NONE, ContentSorting sorting = ContentSorting.ASC, int parentCollectionSetId = -1)
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Collection/getcollectionpage", _settings.ApiHostName);
			if (!string.IsNullOrEmpty(_settings.LocalApiHostName))
			{
				uri = ApiHelpers.GetEndpointBaseUrl("api/Collection/getcollectionpage", _settings.LocalApiHostName, _settings.LocalApiHostPort);
			}

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("page", page.ToString())
				.AddQueryParameter("pagesize", pagesize.ToString())
				.AddQueryParameter("sortBy", sortBy.ToString())
				.AddQueryParameter("sorting", sorting.ToString())
				.AddQueryParameter("parentCollectionSetId", parentCollectionSetId.ToString())
			;

			RestResponse response = null;
			// Only exceptions thrown while sending are wrapped as MxAssetException, with the
			// original kept as inner exception; the status checks lie outside the try, so their
			// exceptions pass through as thrown.
			try
			{
				response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;
			}
			catch (Exception ex)
			{
				throw new MxAssetException(ex.Message, ex);
			}

			switch (response?.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					return response.Content;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Creates a collection with the given name and returns its new id, which the server sends
		/// as text inside a JSON object.
		/// </summary>
		public async Task<int> CreateCollection(string authcode, string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Collection/create", _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request.AddHeader("Authorization", "Bearer " + authcode);
			request.AddQueryParameter("name", name);

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					// The reply is an object whose Response field holds the id as a string, so it
					// is deserialised to StringResponse before the integer is parsed.
					ApiHelpers.StringResponse dotNetFix = JsonConvert.DeserializeObject<ApiHelpers.StringResponse>(response.Content);
					int newCollectionId = -1;
					// Both a non-numeric Response and the value -1 are rejected: a Response of
					// "42" returns 42, while "abc" or "-1" throws MxHubApiException.
					if (!int.TryParse(dotNetFix.Response, out newCollectionId) || newCollectionId == -1)
					{
						throw new MxHubApiException(response, "API Request returned invalid data.");
					}
					return newCollectionId;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Fetches one collection's JSON by id, always from ApiHostName; exceptions from sending
		/// are wrapped as in GetCollectionPage.
		/// </summary>
		public async Task<string> GetCollection(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Collection/get/" + id, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = null;
			try
			{
				response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;
			}
			catch (Exception ex)
			{
				throw new MxAssetException(ex.Message, ex);
			}

			switch (response?.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					return response.Content;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Requests a share link for a collection. Unlike the v0 calls it uses a /core or /share
		/// path and sends the subscription key header besides the bearer token. culture is added
		/// with AddParameter, which RestSharp places in the query string for a GET request.
		/// </summary>
		public async Task<Uri> GetShareAdminUrl(string authcode, int id, string culture, CancellationToken cancellationToken = default)
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("/core/v1/URL/shareApp/Collection/" + id, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString()) { Method = Method.GET };
			request.AddHeader("Authorization", "Bearer " + authcode);
			request.AddHeader("Ocp-Apim-Subscription-Key", _settings.OcpApimSubscriptionKey);
			request.AddParameter("culture", culture);

			RestResponse response = null;
			try
			{
				response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;
			}
			catch (Exception ex)
			{
				throw new MxAssetException(ex.Message, ex);
			}

			switch (response?.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					// A null parse result yields a null Uri rather than an exception; a Link that
					// is not an absolute URI makes the Uri constructor throw UriFormatException.
					var b = JsonParseConvert<UploadLink>.Parse(response.Content);
					return b != null ? new Uri(b.Link) : null;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Same request and response handling as GetShareAdminUrl, but the hub collection id sits
		/// inside the path, before /QuickUpload.
		/// </summary>
		public async Task<Uri> GetQuickUploadUrl(string authcode, int id, string culture, CancellationToken cancellationToken = default)
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl($"/share/v1/ShareCollection/byHubCollectionId/{id}/QuickUpload", _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString()) { Method = Method.GET };
			request.AddHeader("Authorization", "Bearer " + authcode);
			request.AddHeader("Ocp-Apim-Subscription-Key", _settings.OcpApimSubscriptionKey);
			request.AddParameter("culture", culture);

			RestResponse response = null;
			try
			{
				response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;
			}
			catch (Exception ex)
			{
				throw new MxAssetException(ex.Message, ex);
			}

			switch (response?.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					var b = JsonParseConvert<UploadLink>.Parse(response.Content);
					return b != null ? new Uri(b.Link) : null;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Identical to GetShareAdminUrl apart from the path segment; the result is built from the
		/// Link of the parsed UploadLink.
		/// </summary>
		public async Task<Uri> GetShareManagerUrl(string authcode, int id, string culture, CancellationToken cancellationToken = default)
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl($"/core/v1/URL/shareManager/Collection/{id}", _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString()) { Method = Method.GET };
			request.AddHeader("Authorization", "Bearer " + authcode);
			request.AddHeader("Ocp-Apim-Subscription-Key", _settings.OcpApimSubscriptionKey);
			request.AddParameter("culture", culture);

			RestResponse response = null;
			try
			{
				response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;
			}
			catch (Exception ex)
			{
				throw new MxAssetException(ex.Message, ex);
			}

			switch (response?.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					var b = JsonParseConvert<UploadLink>.Parse(response.Content);
					return b != null ? new Uri(b.Link) : null;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Adds a content item to a collection. clipstart and clipend default to 0 and are
		/// formatted with InvariantCulture, so 1.5 is sent as "1.5" even where the current culture
		/// writes "1,5". namenalias must not be null because ToString is called on it; the default
		/// empty string sends an empty value.
		/// </summary>
		public async Task AddContentToCollection(string authcode, int contentId, int collectionId, double clipstart = 0, double clipend = 0, string namenalias = "", CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Collection/addTo/" + collectionId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("contentid", contentId.ToString())
				.AddQueryParameter("clipstart", clipstart.ToString(System.Globalization.CultureInfo.InvariantCulture))
				.AddQueryParameter("clipend", clipend.ToString(System.Globalization.CultureInfo.InvariantCulture))
				.AddQueryParameter("namenalias", namenalias.ToString())
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// The hub file id is sent under the same contentid query key that AddContentToCollection
		/// uses, while the collection id goes in the path.
		/// </summary>
		public async Task RemoveHubFileFromCollection(string authcode, int hubFileId, int collectionId, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Collection/removeFrom/" + collectionId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("contentid", hubFileId.ToString());

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Uses HTTP DELETE; with a local host configured, the path becomes the lower-case
		/// api/collection/delete/{id} on that host and port.
		/// </summary>
		public async Task DeleteCollection(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/Collection/delete/" + id, _settings.ApiHostName);

			if (!string.IsNullOrEmpty(_settings.LocalApiHostName))
			{
				uri = ApiHelpers.GetEndpointBaseUrl("api/collection/delete/" + id, _settings.LocalApiHostName, _settings.LocalApiHostPort);
			}

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.DELETE;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Pages through collection sets with the same parameters and enum-name encoding as
		/// GetCollectionPage, but with no try/catch around the send, so exceptions from
		/// ExecuteAsync propagate unwrapped.
		/// </summary>
		public async Task<string> GetCollectionSetPage(string authcode, int page = 1, int pagesize = 100, CancellationToken cancellationToken = default(CancellationToken), ContentSortBy sortBy = ContentSortBy.NONE, ContentSorting sorting = ContentSorting.ASC, int parentCollectionSetId = -1)
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/getcollectionsetpage", _settings.ApiHostName);
			if (!string.IsNullOrEmpty(_settings.LocalApiHostName))
			{
				uri = ApiHelpers.GetEndpointBaseUrl("api/collectionset/getcollectionsetpage", _settings.LocalApiHostName, _settings.LocalApiHostPort);
			}

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("page", page.ToString())
				.AddQueryParameter("pagesize", pagesize.ToString())
				.AddQueryParameter("sortBy", sortBy.ToString())
				.AddQueryParameter("sorting", sorting.ToString())
				.AddQueryParameter("parentCollectionSetId", parentCollectionSetId.ToString())
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					return response.Content;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		/// <summary>
		/// Mirrors CreateCollection, including the rejection of non-numeric or -1 ids, but against
		/// the collectionset endpoint.
		/// </summary>
		public async Task<int> CreateCollectionSet(string authcode, string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/create", _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("name", name)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					ApiHelpers.StringResponse dotNetFix = JsonConvert.DeserializeObject<ApiHelpers.StringResponse>(response.Content);
					int newCollectionId = -1;
					if (!int.TryParse(dotNetFix.Response, out newCollectionId) || newCollectionId == -1)
					{
						throw new MxHubApiException(response, "API Request returned invalid data.");
					}
					return newCollectionId;
			}

			throw new MxHubApiException(response, response.ToString());
		}

		public async Task<string> GetCollectionSet(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/get/" + id, _settings.ApiHostName);


			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.GET;
			request.AddHeader("Authorization", "Bearer " + authcode);

			// This try block also encloses the status switch; MxHubConnectionException and
			// MxHubApiException thrown below pass through unwrapped, as from the other calls.
			try
			{
				RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

				switch (response.StatusCode)
				{
					case 0:
						throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

					case HttpStatusCode.OK:
						return response.Content;
				}

				throw new MxHubApiException(response, response.ToString());
			}
			catch (Exception ex) when (ex is not MxHubConnectionException && ex is not MxHubApiException)
			{
				// Only exceptions other than the two hub exceptions reach this point; they are
				// wrapped with the original kept as inner exception.
				throw new MxAssetException(ex.Message, ex);
			}
		}

		/// <summary>
		/// The set id goes in the path and the collection id in the query, so adding collection 5
		/// to set 9 posts to .../addcollection/9?collectionid=5.
		/// </summary>
		public async Task AddCollectionToCollectionSet(string authcode, int collectionId, int collectionSetId, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/addcollection/" + collectionSetId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("collectionid", collectionId.ToString())
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Mirrors AddCollectionToCollectionSet with the removecollection path; here the result is
		/// kept as IRestResponse instead of being cast to RestResponse.
		/// </summary>
		public async Task RemoveCollectionFromCollectionSet(string authcode, int collectionId, int collectionSetId, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/removecollection/" + collectionSetId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("collectionid", collectionId.ToString())
			;

			IRestResponse response = await restClient.ExecuteAsync(request, cancellationToken);

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Nests one set inside another: the parent id goes in the path and the child id under the
		/// collectionSetId query key, so child 3 under parent 8 posts to
		/// .../addcollectionset/8?collectionSetId=3.
		/// </summary>
		public async Task AddCollectionSetToCollectionSet(string authcode, int collectionSetId, int parentCollectionSetId, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/addcollectionset/" + parentCollectionSetId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("collectionSetId", collectionSetId.ToString())
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Reverse of AddCollectionSetToCollectionSet, with the ids placed the same way: parent in
		/// the path, child in the query.
		/// </summary>
		public async Task RemoveCollectionSetFromCollectionSet(string authcode, int collectionSetId, int parentCollectionSetId, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/removecollectionset/" + parentCollectionSetId, _settings.ApiHostName);

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.POST;
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("collectionSetId", collectionSetId.ToString())
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Deletes a set with HTTP DELETE, switching to the local host and port when
		/// LocalApiHostName is set, as DeleteCollection does.
		/// </summary>
		public async Task DeleteCollectionSet(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/delete/" + id, _settings.ApiHostName);

			if (!string.IsNullOrEmpty(_settings.LocalApiHostName))
			{
				uri = ApiHelpers.GetEndpointBaseUrl("api/collectionset/delete/" + id, _settings.LocalApiHostName, _settings.LocalApiHostPort);
			}

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString());
			request.Method = Method.DELETE;
			request.AddHeader("Authorization", "Bearer " + authcode);

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}

		/// <summary>
		/// Renames a set; the new name is a query parameter, and the local-host override applies as
		/// in RenameCollection.
		/// </summary>
		public async Task RenameCollectionSet(string authcode, int id, string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri uri = ApiHelpers.GetEndpointBaseUrl("v0/api/collectionset/rename/" + id, _settings.ApiHostName);

			if (!string.IsNullOrEmpty(_settings.LocalApiHostName))
			{
				uri = ApiHelpers.GetEndpointBaseUrl("api/collectionset/rename/" + id, _settings.LocalApiHostName, _settings.LocalApiHostPort);
			}

			RestClient restClient = new RestClient();
			RestRequest request = new RestRequest(uri.ToString()) { Method = Method.POST };
			request
				.AddHeader("Authorization", "Bearer " + authcode)
				.AddQueryParameter("name", name)
			;

			RestResponse response = await restClient.ExecuteAsync(request, cancellationToken) as RestResponse;

			switch (response.StatusCode)
			{
				case 0:
					throw new MxHubConnectionException(response, string.Format("Could not connect to {0}. Check your internet connection.", uri));

				case HttpStatusCode.OK:
					break;

				default:
					throw new MxHubApiException(response, response.ToString());
			}
		}
	}
}
