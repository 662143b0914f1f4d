/*
 * Runs the content, upload and collection wrappers end to end against the StandIn hub. Each test
 * signs in a user, uploads files through Upload, then builds keywords, collections and collection
 * sets on them and checks what the info, listing and paging calls report. Ids returned by one call
 * feed the next, so the steps inside a test depend on their order. The last tests point a wrapper
 * at another host or pass bad input, and check which exception type and HTTP status come back.
 */
using System.Globalization;
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Api.Data;
using EnumerationOptions = Belrinor.Hub.Sdk.Api.Helpers.EnumerationOptions;
using Belrinor.Hub.Sdk.Api.InterfaceTypes;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

/// <summary>
/// Classes in the same xUnit collection run one after another and receive the same StandIn instance
/// through their constructors.
/// </summary>
[Collection("stand-in")]
public class ContentTests
{
    readonly StandIn _hub;

    public ContentTests(StandIn hub) => _hub = hub;

    /// <summary>
    /// Uploads the bytes as a new file through the upload API, as a caller does.
    /// </summary>
    internal static async Task<int> Upload(Api.Settings settings, string token, string name, byte[] data)
    {
        // A fresh random folder per upload lets several uploads use the same file name. That name
        // is what the content later reports as its BlobName.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
        var upload = new UploadApiWrapper(settings);
        // Create registers the file from its path, Append sends the bytes, and Finalize completes
        // the upload. Only after that does GetContentInfo report the content as Finalized.
        var id = await upload.Create(token, AssetType.PHOTO, path, false);
        await upload.Append(token, id, data);
        await upload.Finalize(token, id);
        return id;
    }

    [Fact]
    public async Task ContentInfoPagesMetadataThumbnailsStorageAndDelete()
    {
        var (_, token) = await _hub.SignIn("dora");
        var settings = _hub.ApiSettings();
        var content = new ContentApiWrapper(settings);
        // The sizes 300 and 100 put b first both by size ascending and by name descending. Both
        // orderings are checked below and both expect the same list.
        var a = await Upload(settings, token, "a.jpg", new byte[300]);
        var b = await Upload(settings, token, "b.jpg", new byte[100]);
        var collection = await content.CreateCollection(token, "trip");
        // Only b goes into the collection, with clip range 1.5 to 3 and the alias "bee". The
        // parent-collection filter below should therefore list b alone.
        await content.AddContentToCollection(token, b, collection, 1.5, 3, "bee");
        await new UploadApiWrapper(settings).Thumbnail(token, a, new byte[] { 1, 2, 3 });

        var info = await content.GetContentInfo(token, a);
        Assert.Equal(("a.jpg", "image/jpeg", 300L, true), (info.BlobName, info.MimeType, info.Size, info.Finalized));
        Assert.Equal(new[] { b, a }, (await content.GetContentPage(token, 1, 10, default, ContentSortBy.SIZE, ContentSorting.ASC)).Select(x => x.Id));
        Assert.Equal(new[] { b, a }, (await content.GetContentPage(token, 1, 10, default, ContentSortBy.NAME, ContentSorting.DESC)).Select(x => x.Id));
        Assert.Equal(b, Assert.Single(await content.GetContentPage(token, 1, 10, parentCollectionId: collection)).Id);
        // With default EnumerationOptions only a, which belongs to no collection, is expected. The
        // Recursive scope also takes in b from the collection, which gives 2.
        Assert.Equal(a, Assert.Single(await content.GetContentPage(token, 1, 10, options: new EnumerationOptions())).Id);
        Assert.Equal(2, (await content.GetContentPage(token, 1, 10, options: new EnumerationOptions { EnumScope = EnumerationOptions.Scope.Recursive })).Count);

        var thumbnail = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
        // When a thumbnail exists, the call returns the target path as a Uri and writes the bytes
        // there. For b, which has none, it returns null.
        Assert.Equal(new Uri(thumbnail), await content.DownloadThumbnail(token, a, thumbnail));
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(thumbnail));
        Assert.Null(await content.DownloadThumbnail(token, b, thumbnail + ".none"));

        await content.SetMetaData(token, a, new HubContentMetaData { Key = "place", Value = "harbour" });
        await content.SetMetaData(token, a, new HubContentMetaData { Key = "mood", Value = "calm" });
        // The two metadata entries are expected back in the order they were set.
        Assert.Equal(new[] { "place=harbour", "mood=calm" }, (await content.GetContentInfo(token, a)).MetaData.Select(m => m.Key + "=" + m.Value));
        await content.ClearMetaData(token, a);
        Assert.Empty((await content.GetContentInfo(token, a)).MetaData);

        var storage = await content.GetStorageInfo(token);
        // The used Media space is the sum of both uploads, 300 + 100 = 400 bytes. The total is 2L
        // << 30 = 2147483648 bytes.
        Assert.Equal(400, storage.usedSpace[CategoryType.Media]);
        Assert.Equal(2L << 30, storage.totalSpace[CategoryType.Media]);

        await content.Delete(token, a);
        // A deleted content is reported as an MxHubApiException carrying 404.
        var gone = await Assert.ThrowsAsync<MxHubApiException>(() => content.GetContentInfo(token, a));
        Assert.Equal(System.Net.HttpStatusCode.NotFound, gone.StatusCode);
    }

    [Fact]
    public async Task KeywordsAreCreatedAddedListedRemovedAndDeleted()
    {
        var (_, token) = await _hub.SignIn("emil");
        var settings = _hub.ApiSettings();
        var content = new ContentApiWrapper(settings);
        var a = await Upload(settings, token, "k.jpg", new byte[10]);

        var sea = await content.CreateKeyword(token, "sea");
        // "sea" already exists and is only attached here. "sky" has not been created, yet the
        // listing below shows it, so AddKeyword also creates a keyword it does not find.
        await content.AddKeyword(token, a, "sea");
        var addedAt = (await content.AddKeyword(token, a, "sky")).DataSyncTime;

        Assert.Equal(new[] { "sea", "sky" }, (await content.GetKeywords(token)).Select(k => k.Name));
        Assert.Equal(sea, (await content.GetKeywords(token, a)).First().Id);
        Assert.Equal(new[] { "sea", "sky" }, (await content.GetContentInfo(token, a)).Keywords.Select(k => k.DbKeyword.Name));

        // Deleting the keyword takes it off the content as well, so only "sky" stays on the
        // content.
        await content.DeleteKeyword(token, "sea");
        Assert.Equal("sky", Assert.Single(await content.GetKeywords(token, a)).Name);
        // RemoveKeywords without names detaches all of the content's keywords. The sync time it
        // returns must not be earlier than that of the last add.
        Assert.True((await content.RemoveKeywords(token, a)).DataSyncTime >= addedAt);
        Assert.Empty(await content.GetKeywords(token, a));
        // "sky" stays in the user's keyword list, because removing keywords from a content does
        // not delete the keywords.
        Assert.Single(await content.GetKeywords(token));
    }

    [Fact]
    public async Task CollectionsAreCreatedFilledRenamedPagedAndDeleted()
    {
        var (_, token) = await _hub.SignIn("finn");
        var settings = _hub.ApiSettings();
        var content = new ContentApiWrapper(settings);
        var a = await Upload(settings, token, "c.jpg", new byte[10]);

        var id = await content.CreateCollection(token, "beach");
        // From here on, the current culture formats 0.5 as "0,5". The clip values must still
        // arrive as 0.5 and 2.0, so the request may not depend on the culture's number format.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        await content.AddContentToCollection(token, a, id, 0.5, 2, "alias");
        await content.RenameCollection(token, id, "coast");
        var collection = await content.GetCollection(token, id);

        Assert.Equal("coast", collection.Name);
        var entry = Assert.Single(collection.Content);
        Assert.Equal((a, "alias", 0.5, 2.0), (entry.DbContentId, entry.NameAlias, entry.ClipStart, entry.ClipEnd));
        // The collection page is keyed by collection id, so the renamed entry is looked up by id.
        Assert.Equal("coast", (await content.GetCollectionPage(token))[id].Name);

        await content.RemoveHubFileFromCollection(token, a, id);
        Assert.Empty((await content.GetCollection(token, id)).Content);
        await content.DeleteCollection(token, id);
        // The page is expected to be empty, which holds only while this user has no other
        // collections.
        Assert.Empty(await content.GetCollectionPage(token));
    }

    [Fact]
    public async Task WithALocalApiHostCollectionCallsGoThere()
    {
        var (_, token) = await _hub.SignIn("gus");
        var id = await new ContentApiWrapper(_hub.ApiSettings()).CreateCollection(token, "local");
        // Host is taken to have the form host:port, and the part after the colon is the port.
        var port = int.Parse(_hub.Host.Split(':')[1]);
        // Nothing is expected to answer on localhost:1 (the failure test below relies on that). A
        // successful call here therefore shows that the collection requests went to the local host
        // and port.
        var local = new ContentApiWrapper(new Api.Settings { ApiHostName = "localhost:1", LocalApiHostName = "localhost", LocalApiHostPort = port });

        await local.RenameCollection(token, id, "renamed locally");
        Assert.Equal("renamed locally", (await local.GetCollectionPage(token))[id].Name);
        await local.DeleteCollection(token, id);

        Assert.Empty(await local.GetCollectionPage(token));
    }

    [Fact]
    public async Task CollectionSetsHoldCollectionsAndNestedSets()
    {
        var (_, token) = await _hub.SignIn("hana");
        var content = new ContentApiWrapper(_hub.ApiSettings());
        var collection = await content.CreateCollection(token, "c");
        var outer = await content.CreateCollectionSet(token, "outer");
        var inner = await content.CreateCollectionSet(token, "inner");

        await content.AddCollectionToCollectionSet(token, collection, outer);
        await content.AddCollectionSetToCollectionSet(token, inner, outer);
        // The rename goes through ContentApi directly instead of the wrapper.
        await new ContentApi(_hub.ApiSettings()).RenameCollectionSet(token, inner, "middle");

        var set = await content.GetCollectionSet(token, outer);
        Assert.Equal(collection, Assert.Single(set.Collections).CollectionId);
        Assert.Equal(inner, Assert.Single(set.ChildCollectionSets).ChildCollectionSetId);
        Assert.Equal(outer, Assert.Single((await content.GetCollectionSet(token, inner)).ParentCollectionSets).ParentCollectionSetId);
        // The set page is a dictionary, so a filtered page is read through its single entry's
        // Value.
        Assert.Equal("middle", Assert.Single(await content.GetCollectionSetPage(token, parentCollectionSetId: outer)).Value.Name);
        Assert.Equal(collection, Assert.Single(await content.GetCollectionPage(token, parentCollectionSetId: outer)).Key);
        // inner already sits inside outer, so putting outer into inner would form a loop. The hub
        // is expected to refuse this.
        await Assert.ThrowsAsync<MxHubApiException>(() => content.AddCollectionSetToCollectionSet(token, outer, inner));

        await content.RemoveCollectionFromCollectionSet(token, collection, outer);
        await content.RemoveCollectionSetFromCollectionSet(token, inner, outer);
        set = await content.GetCollectionSet(token, outer);
        Assert.Empty(set.Collections);
        Assert.Empty(set.ChildCollectionSets);
        await content.DeleteCollectionSet(token, inner);
        // After inner is deleted, outer is the only set left on the page.
        Assert.Equal(outer, Assert.Single(await content.GetCollectionSetPage(token)).Key);
    }

    [Fact]
    public async Task ShareQuickUploadAndShareManagerUrlsNameTheCollection()
    {
        var (_, token) = await _hub.SignIn("ines");
        var settings = _hub.ApiSettings();
        var id = await new ContentApiWrapper(settings).CreateCollection(token, "shared");
        var api = new ContentApi(settings);

        var urls = new[] { await api.GetShareAdminUrl(token, id, "de"), await api.GetQuickUploadUrl(token, id, "de"), await api.GetShareManagerUrl(token, id, "de") };

        // The admin, quick-upload and manager links must differ in path, while each path ends with
        // the collection id and each query is exactly ?culture=de.
        Assert.Equal(3, urls.Select(u => u.AbsolutePath).Distinct().Count());
        Assert.All(urls, u => Assert.EndsWith("/" + id, u.AbsolutePath));
        Assert.All(urls, u => Assert.Equal("?culture=de", u.Query));
    }

    [Fact]
    public async Task FailuresAreReportedAsTheirExceptions()
    {
        var (_, token) = await _hub.SignIn("jan");
        var content = new ContentApiWrapper(_hub.ApiSettings());

        // Port 1 on localhost gets no answer, which surfaces as MxHubConnectionException rather
        // than as an API error with a status.
        await Assert.ThrowsAsync<MxHubConnectionException>(() => new ContentApiWrapper(new Api.Settings { ApiHostName = "localhost:1" }).GetContentInfo(token, 1));
        var refused = await Assert.ThrowsAsync<MxHubApiException>(() => content.GetStorageInfo("not-a-token"));
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, refused.StatusCode);
        // 999999 is an id this user has not created, so the hub answers 404.
        var missing = await Assert.ThrowsAsync<MxHubApiException>(() => content.GetCollectionSet(token, 999999));
        Assert.Equal(System.Net.HttpStatusCode.NotFound, missing.StatusCode);
        // A collection with an empty name is refused. Only the exception type is checked, not the
        // status.
        await Assert.ThrowsAsync<MxHubApiException>(() => content.CreateCollection(token, ""));
    }
}
