using Belrinor.Hub.Sdk.Api.Converters;
using Belrinor.Hub.Sdk.Api.Data;
using Belrinor.Hub.Sdk.Api.Helpers;
using Belrinor.Hub.Sdk.Api.InterfaceTypes;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Belrinor.Hub.Sdk.Api
{
    /// <summary>
    /// Thin facade over ContentApi: each call forwards its arguments unchanged and, where the hub
    /// returns JSON text, parses it into the typed result with JsonParseConvert.
    /// </summary>
    public class ContentApiWrapper
    {
        private Settings _settings;
        
        ContentApi _api;
        /// <summary>
        /// Kept private so every instance is built with settings and so always has a ContentApi to
        /// forward to.
        /// </summary>
        private ContentApiWrapper()
        { }

        public ContentApiWrapper(Settings configSettings)
        {
            // Null settings fail here rather than later inside the first request.
            _settings = configSettings ?? throw new ArgumentNullException("configSettings");
            _api = new ContentApi(_settings);
        }
        /// <summary>
        /// get a content object from the hub
        /// </summary>
        public async Task<MxHubFileInfo> GetContentInfo(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The raw response text from ContentApi is parsed here; the shape of the result
            // depends only on JsonParseConvert.
            return JsonParseConvert<MxHubFileInfo>.Parse(await _api.GetContentInfo(authcode,id,cancellationToken));
        }        
        /// <summary>
        /// delete a file on the hub
        /// </summary>
        public async Task Delete(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Delete forwards without reading a result, so any failure surfaces only as an
            // exception from ContentApi.
            await _api.Delete(authcode,id,cancellationToken);
        }
        /// <summary>
        /// get storage info from the hub
        /// </summary>
        public async Task<MxStorageInfo> GetStorageInfo(string authcode, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Storage info is returned as parsed JSON, with no caching between calls.
            return JsonParseConvert<MxStorageInfo>.Parse(await _api.GetStorageInfo(authcode,cancellationToken));
        }
        /// <summary>
        /// get a list of contents from the hub
        /// </summary>
        public async Task<List<MxHubFileInfo>> GetContentPage(string authcode, int page, int pagesize, CancellationToken cancellationToken = default(CancellationToken), ContentSortBy sortBy = ContentSortBy.NONE, ContentSorting sorting = ContentSorting.ASC, int parentCollectionId = -1 , EnumerationOptions options = null)
        {
            // The defaults -1 for parentCollectionId and null for options are passed through as
            // given, so ContentApi decides what they mean; sorting applies only when sortBy is
            // set.
            return JsonParseConvert<List<MxHubFileInfo>>.Parse(await _api.GetContentPage(authcode, page, pagesize, cancellationToken ,sortBy, sorting, parentCollectionId, options));
        }
        /// <summary>
        /// download a thumbnail from the hub
        /// </summary>
        public async Task<Uri> DownloadThumbnail(string authcode, int hubContentId, string thumbnailPath, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns the Uri from ContentApi as is, with no parsing in this layer.
            return await _api.DownloadThumbnail(authcode, hubContentId, thumbnailPath, cancellationToken);
        }
        /// <summary>
        /// adds new meta data to an existing metadata structure
        /// </summary>
        public async Task SetMetaData(string authcode, int id, HubContentMetaData newMetaData, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Per the summary, the new metadata is added to the existing structure rather than
            // replacing it; use ClearMetaData first to start over.
            await _api.SetMetaData(authcode, id, newMetaData, cancellationToken);
        }
        /// <summary>
        /// Remove all MetaData
        /// </summary>
        public async Task ClearMetaData(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.ClearMetaData(authcode, id, cancellationToken);
        }        
        /// <summary>
        /// rename a collection on the hub
        /// </summary>
        public async Task RenameCollection(string authcode, int id, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.RenameCollection(authcode, id, name,cancellationToken);
        }
        /// <summary>
        /// create a keyword on the hub
        /// </summary>
        public async Task<int> CreateKeyword(string authcode, string keyword, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns the integer id reported by the hub for the new keyword.
            return await _api.CreateKeyword(authcode, keyword, cancellationToken);
        }
        /// <summary>
        /// add a keyword to a content on the hub
        /// </summary>
        public async Task<SyncDatesResponse> AddKeyword(string authcode, int contentId, string keyword, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The SyncDatesResponse comes back unparsed here because ContentApi already returns
            // the typed value.
            return await _api.AddKeyword(authcode, contentId, keyword, cancellationToken);
        }
        /// <summary>
        /// get all keywords from the hub
        /// </summary>
        public async Task<List<HubKeyword>> GetKeywords(string authcode, int contentId = 0, CancellationToken cancellationToken = default(CancellationToken))
        {
            // contentId defaults to 0, which is forwarded as given instead of being left out.
            return JsonParseConvert<List<HubKeyword>>.Parse(await _api.GetKeywords(authcode, contentId, cancellationToken));
        }
        /// <summary>
        /// delete a keyword on the hub
        /// </summary>
        public async Task DeleteKeyword(string authcode, string keyword, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.DeleteKeyword(authcode, keyword, cancellationToken);
        }
        /// <summary>
        /// remove all keywords from a hub content
        /// </summary>
        public async Task<SyncDatesResponse> RemoveKeywords(string authcode, int contentId, CancellationToken cancellationToken = default(CancellationToken) )
        {
            // Removes every keyword from one content; DeleteKeyword removes a keyword by name.
            return await _api.RemoveKeywords(authcode, contentId, cancellationToken);
        }
        /// <summary>
        /// get a list of collections from the hub
        /// </summary>
        public async Task<Dictionary<int,DbCollection>> GetCollectionPage(string authcode, int page = 1, int pagesize = 100, CancellationToken cancellationToken = default(CancellationToken), ContentSortBy sortBy = ContentSortBy.NONE, ContentSorting sorting = ContentSorting.ASC, int parentCollectionSetId = -1)
        {
            // The result is keyed by int, so a duplicate key in the response JSON is handled by
            // JsonParseConvert, not here.
            return JsonParseConvert<Dictionary<int,DbCollection>>.Parse(await _api.GetCollectionPage(authcode, page, pagesize, cancellationToken, sortBy, sorting, parentCollectionSetId ));
        }
        /// <summary>
        /// create a collection on the hub
        /// </summary>
        public async Task<int> CreateCollection(string authcode, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns the new collection id as reported by the hub.
            return await _api.CreateCollection(authcode, name, cancellationToken);
        }
        /// <summary>
        /// get a collection from the hub
        /// </summary>
        public async Task<DbCollection> GetCollection(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return JsonParseConvert<DbCollection>.Parse(await _api.GetCollection(authcode, id, cancellationToken));
        }
        /// <summary>
        /// add a content to a collection on the hub.<br />
        /// A clip range can be applied to the content when adding it to a collection.<br />
        /// by providing clipstart and clipend, you can apply a clip range.<br />
        /// Also, you can provide a namealias to the content in your collection, so that you've got more control over the naming of these files in your collection.<br />
        /// </summary>
        public async Task AddContentToCollection(string authcode, int contentId, int collectionId, double clipstart = 0 , double clipend = 0, string namenalias = "", CancellationToken cancellationToken = default(CancellationToken))
        {
            // clipstart and clipend both default to 0 and namenalias to an empty string; all three
            // are forwarded unchanged.
            await _api.AddContentToCollection(authcode, contentId, collectionId, clipstart, clipend, namenalias, cancellationToken);
        }
        /// <summary>
        /// remove a content from a collection
        /// </summary>
        public async Task RemoveHubFileFromCollection(string authcode, int hubFileId, int collectionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.RemoveHubFileFromCollection(authcode, hubFileId, collectionId, cancellationToken);
        }
        /// <summary>
        /// delete a collection on the hub
        /// </summary>
        public async Task DeleteCollection(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.DeleteCollection(authcode, id, cancellationToken);
        }
        /// <summary>
        /// get a list of collectionsets from the hub
        /// </summary>
        public async Task<Dictionary<int,DbCollectionSet>> GetCollectionSetPage(string authcode, int page = 1, int pagesize = 100, CancellationToken cancellationToken = default(CancellationToken), ContentSortBy sortBy = ContentSortBy.NONE, ContentSorting sorting = ContentSorting.ASC, int parentCollectionSetId = -1)
        {
            // Same paging defaults as GetCollectionPage: page 1, 100 per page,
            // parentCollectionSetId -1.
            return JsonParseConvert<Dictionary<int,DbCollectionSet>>.Parse(await _api.GetCollectionSetPage(authcode, page, pagesize, cancellationToken , sortBy, sorting, parentCollectionSetId));
        }
        /// <summary>
        /// create a collectionset on the hub
        /// </summary>
        public async Task<int> CreateCollectionSet(string authcode, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await _api.CreateCollectionSet(authcode, name, cancellationToken);
        }
        /// <summary>
        /// get a collectionset from the hub
        /// </summary>
        public async Task<DbCollectionSet> GetCollectionSet(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return JsonParseConvert<DbCollectionSet>.Parse(await _api.GetCollectionSet(authcode, id, cancellationToken));
        }
        /// <summary>
        /// add collection to collectionset on the hub
        /// </summary>
        public async Task AddCollectionToCollectionSet(string authcode, int collectionId, int collectionSetId, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.AddCollectionToCollectionSet(authcode, collectionId, collectionSetId, cancellationToken);
        }
        /// <summary>
        /// remove collection from collectionset on the hub
        /// </summary>
        public async Task RemoveCollectionFromCollectionSet(string authcode, int collectionId, int collectionSetId, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.RemoveCollectionFromCollectionSet(authcode, collectionId, collectionSetId, cancellationToken);
        }
        /// <summary>
        /// add a collectionset to a collectionset on the hub
        /// </summary>
        public async Task AddCollectionSetToCollectionSet(string authcode, int collectionSetId, int parentCollectionSetId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The first id is the set being moved and the second is its new parent; swapping them
            // reverses the nesting.
            await _api.AddCollectionSetToCollectionSet(authcode, collectionSetId, parentCollectionSetId, cancellationToken);
        }
        /// <summary>
        /// remove a collectionset from a collectionset on the hub
        /// </summary>
        public async Task RemoveCollectionSetFromCollectionSet(string authcode, int collectionSetId, int parentCollectionSetId, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.RemoveCollectionSetFromCollectionSet(authcode, collectionSetId, parentCollectionSetId, cancellationToken);
        }
        /// <summary>
        /// delete a collectionset on the hub
        /// </summary>
        public async Task DeleteCollectionSet(string authcode, int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            await _api.DeleteCollectionSet(authcode, id, cancellationToken);
        }
    }
}
