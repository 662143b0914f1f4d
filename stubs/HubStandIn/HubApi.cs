// A small working replacement of the hub's REST API (the real one can't be had here): every
// endpoint that 002_BelrinorHubSdkApi calls, and the api/... paths of the local API host, answering
// for the user of the bearer token that the sign-in stand-in issued (401 otherwise). Results are
// computed from what the store holds.
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace HubStandIn;

static class HubApi
{
    record Req(HttpContext Http, HubStore Store, User User, byte[] Body)
    {
        public string Q(string name) => Http.Request.Query[name];
        public int QInt(string name) => int.TryParse(Q(name), out var v) ? v : -1;
        public int Id => int.Parse((string)Http.Request.RouteValues["id"]);
        public string Host => Http.Request.Host.ToString();
    }

    static readonly Dictionary<string, string> AgreementTexts = new()
    {
        ["en"] = "Terms of use\\nYou agree to keep your media lawful.",
        ["de"] = "Nutzungsbedingungen\\nSie halten Ihre Medien rechtmaessig.",
    };

    static void On(WebApplication app, string method, string pattern, Func<Req, IResult> handler, bool anonymous = false)
    {
        app.MapMethods(pattern, new[] { method }, async (HttpContext c, HubStore store) =>
        {
            var user = store.UserOfAccessToken(c.Request.Headers.Authorization.ToString());
            if (user == null && !anonymous)
                return Results.Unauthorized();
            using var body = new MemoryStream();
            await c.Request.Body.CopyToAsync(body);
            lock (store)
                return handler(new Req(c, store, user, body.ToArray()));
        });
    }

    public static void Map(WebApplication app)
    {
        MapContent(app);
        MapCollections(app);
        MapPlayAndUpload(app);
        MapAccount(app);
    }

    static void MapContent(WebApplication app)
    {
        On(app, "GET", "v0/api/Content/getinfo/{id:int}", r => Find(r, out var x) ? Results.Json(Info(r.User, x)) : Results.NotFound());
        On(app, "GET", "v0/api/Content/delete/{id:int}", r =>
        {
            if (!r.User.Contents.Remove(r.Id))
                return Results.NotFound();
            foreach (var collection in r.User.Collections.Values)
                collection.Entries.RemoveAll(e => e.ContentId == r.Id);
            return Results.Ok();
        });
        On(app, "GET", "v0/api/Content/storageinfo", r =>
        {
            var finished = r.User.Contents.Values.Where(x => x.Finalized).ToList();
            return Results.Json(new
            {
                totalSpace = new Dictionary<string, long?> { ["Media"] = (long)r.User.Plan.SpaceGB << 30 },
                usedSpace = new Dictionary<string, long> { ["Media"] = finished.Sum(x => x.Data.Length) },
                totalCount = new Dictionary<string, long?> { ["Media"] = null },
                usedCount = new Dictionary<string, long> { ["Media"] = finished.Count },
            });
        });
        On(app, "GET", "v0/api/Content/getcontentpagesorted", r =>
        {
            IEnumerable<Content> items = r.User.Contents.Values.Where(x => x.Finalized);
            var parent = r.QInt("parentCollectionId");
            if (parent >= 0)
            {
                if (!r.User.Collections.TryGetValue(parent, out var collection))
                    return Results.NotFound();
                items = items.Where(x => collection.Entries.Any(e => e.ContentId == x.Id));
            }
            else if (r.Q("enumscope") == "0") // flat: only content that no collection holds
                items = items.Where(x => !r.User.Collections.Values.Any(col => col.Entries.Any(e => e.ContentId == x.Id)));
            Func<Content, object> key = r.QInt("sortBy") switch
            {
                1 => x => x.Creation, 2 => x => x.Upload, 3 => x => x.Session, 4 => x => x.Name, 5 => x => x.Size(), 6 => x => x.Import, _ => x => x.Id,
            };
            items = r.QInt("sorting") == 1 ? items.OrderByDescending(key) : items.OrderBy(key);
            return Results.Json(Page(items, r).Select(x => Info(r.User, x)));
        });
        On(app, "GET", "v0/api/Content/thumb/{id:int}", r => Find(r, out var x) && x.Thumb != null ? Results.Bytes(x.Thumb, "image/jpeg") : Results.NotFound());
        On(app, "POST", "v0/api/Content/setcustommetadata_syncdatesresponse/{id:int}", r =>
        {
            if (!Find(r, out var x) || string.IsNullOrEmpty(r.Q("key")))
                return Results.NotFound();
            x.MetaData.RemoveAll(m => m.Key == r.Q("key"));
            x.MetaData.Add(new(r.Q("key"), Encoding.UTF8.GetString(r.Body)));
            return SyncDates(x);
        });
        On(app, "POST", "v0/api/Content/clearcustommetadata_syncdatesresponse/{id:int}", r =>
        {
            if (!Find(r, out var x))
                return Results.NotFound();
            x.MetaData.Clear();
            return SyncDates(x);
        });
        On(app, "POST", "v0/api/Content/createkeyword", r => string.IsNullOrEmpty(r.Q("keyword")) ? Results.BadRequest() : Results.Json(KeywordOf(r).Id));
        On(app, "POST", "v0/api/Content/addkeyword_syncdatesresponse/{id:int}", r =>
        {
            if (!Find(r, out var x) || string.IsNullOrEmpty(r.Q("keyword")))
                return Results.NotFound();
            x.Keywords.Add(KeywordOf(r).Id);
            return SyncDates(x);
        });
        On(app, "GET", "v0/api/Content/getkeywords/{id:int?}", r =>
        {
            if (r.Http.Request.RouteValues["id"] == null)
                return Results.Json(r.User.Keywords.Values);
            return Find(r, out var x) ? Results.Json(x.Keywords.Select(k => r.User.Keywords[k])) : Results.NotFound();
        });
        On(app, "POST", "v0/api/Content/deletekeyword", r =>
        {
            var keyword = r.User.Keywords.Values.FirstOrDefault(k => k.Name == r.Q("keyword"));
            if (keyword == null)
                return Results.NotFound();
            r.User.Keywords.Remove(keyword.Id);
            foreach (var x in r.User.Contents.Values.Where(x => x.Keywords.Remove(keyword.Id)))
                x.DataSync = DateTime.UtcNow;
            return Results.Ok();
        });
        On(app, "POST", "v0/api/Content/removekeywords_syncdatesresponse/{id:int}", r =>
        {
            if (!Find(r, out var x))
                return Results.NotFound();
            x.Keywords.Clear();
            return SyncDates(x);
        });
    }

    static void MapCollections(WebApplication app)
    {
        foreach (var p in new[] { "v0/api", "api" })
        {
            On(app, "POST", p + "/Collection/rename/{id:int}", r => Rename(r, r.User.Collections.GetValueOrDefault(r.Id)));
            On(app, "GET", p + "/Collection/getcollectionpage", r => FolderPage(r, r.User.Collections, set => set.Collections, col => CollectionJson(r.User, col)));
            On(app, "DELETE", p + "/collection/delete/{id:int}", r => DeleteFolder(r, r.User.Collections, set => set.Collections));
            On(app, "GET", p + "/collectionset/getcollectionsetpage", r => FolderPage(r, r.User.CollectionSets, set => set.ChildSets, set => SetJson(r.User, set)));
            On(app, "DELETE", p + "/collectionset/delete/{id:int}", r => DeleteFolder(r, r.User.CollectionSets, set => set.ChildSets));
            On(app, "POST", p + "/collectionset/rename/{id:int}", r => Rename(r, r.User.CollectionSets.GetValueOrDefault(r.Id)));
        }

        On(app, "POST", "v0/api/Collection/create", r =>
        {
            if (string.IsNullOrEmpty(r.Q("name")))
                return Results.Json(new { Response = "-1" }); // nothing was created
            var now = DateTime.UtcNow;
            var collection = new Collection { Id = r.Store.NextId(), Name = r.Q("name"), Created = now, Changed = now };
            r.User.Collections[collection.Id] = collection;
            return Results.Json(new { Response = collection.Id.ToString() });
        });
        On(app, "GET", "v0/api/Collection/get/{id:int}", r => r.User.Collections.TryGetValue(r.Id, out var col) ? Results.Json(CollectionJson(r.User, col)) : Results.NotFound());
        On(app, "POST", "v0/api/Collection/addTo/{id:int}", r =>
        {
            var contentId = r.QInt("contentid");
            if (!r.User.Collections.TryGetValue(r.Id, out var col) || !r.User.Contents.ContainsKey(contentId))
                return Results.NotFound();
            col.Entries.RemoveAll(e => e.ContentId == contentId);
            col.Entries.Add(new Entry(contentId, r.Q("namenalias"), double.Parse(r.Q("clipstart") ?? "0", CultureInfo.InvariantCulture), double.Parse(r.Q("clipend") ?? "0", CultureInfo.InvariantCulture)));
            col.Changed = DateTime.UtcNow;
            return Results.Ok();
        });
        On(app, "POST", "v0/api/Collection/removeFrom/{id:int}", r =>
        {
            if (!r.User.Collections.TryGetValue(r.Id, out var col) || col.Entries.RemoveAll(e => e.ContentId == r.QInt("contentid")) == 0)
                return Results.NotFound();
            col.Changed = DateTime.UtcNow;
            return Results.Ok();
        });
        On(app, "GET", "core/v1/URL/shareApp/Collection/{id:int}", r => CollectionLink(r, "share/admin/collection"));
        On(app, "GET", "share/v1/ShareCollection/byHubCollectionId/{id:int}/QuickUpload", r => CollectionLink(r, "share/quickupload/collection"));
        On(app, "GET", "core/v1/URL/shareManager/Collection/{id:int}", r => CollectionLink(r, "share/manager/collection"));

        On(app, "POST", "v0/api/collectionset/create", r =>
        {
            if (string.IsNullOrEmpty(r.Q("name")))
                return Results.Json(new { Response = "-1" });
            var now = DateTime.UtcNow;
            var set = new CollectionSet { Id = r.Store.NextId(), Name = r.Q("name"), Created = now, Changed = now };
            r.User.CollectionSets[set.Id] = set;
            return Results.Json(new { Response = set.Id.ToString() });
        });
        On(app, "GET", "v0/api/collectionset/get/{id:int}", r => r.User.CollectionSets.TryGetValue(r.Id, out var set) ? Results.Json(SetJson(r.User, set)) : Results.NotFound());
        On(app, "POST", "v0/api/collectionset/addcollection/{id:int}", r => Link(r, r.User.Collections.ContainsKey(r.QInt("collectionid")), set => set.Collections, r.QInt("collectionid"), true));
        On(app, "POST", "v0/api/collectionset/removecollection/{id:int}", r => Link(r, true, set => set.Collections, r.QInt("collectionid"), false));
        On(app, "POST", "v0/api/collectionset/addcollectionset/{id:int}", r =>
        {
            var child = r.QInt("collectionSetId");
            // A set can't hold itself or one of the sets above it.
            if (child == r.Id || Ancestors(r.User, r.Id).Contains(child))
                return Results.BadRequest("the set would contain itself");
            return Link(r, r.User.CollectionSets.ContainsKey(child), set => set.ChildSets, child, true);
        });
        On(app, "POST", "v0/api/collectionset/removecollectionset/{id:int}", r => Link(r, true, set => set.ChildSets, r.QInt("collectionSetId"), false));
    }

    static void MapPlayAndUpload(WebApplication app)
    {
        On(app, "POST", "v0/api/Play/generatesharekey/{id:int}", r =>
        {
            if (!Find(r, out var x))
                return Results.NotFound();
            var key = HubStore.NewSecret();
            var permanent = bool.TryParse(r.Q("permanent"), out var p) && p;
            r.Store.ShareKeys[key] = new ShareKey(r.User, x.Id, permanent ? null : DateTime.UtcNow.AddSeconds(r.QInt("seconds")));
            return Results.Text(key);
        });
        On(app, "GET", "v0/api/Play/downloadshared/{key?}", r =>
        {
            if (!r.Store.ShareKeys.TryGetValue((string)r.Http.Request.RouteValues["key"] ?? "", out var share) || !share.User.Contents.TryGetValue(share.ContentId, out var x))
                return Results.NotFound();
            return share.Expires < DateTime.UtcNow ? Results.StatusCode(410) : Results.Bytes(x.Data.ToArray(), x.MimeType);
        }, anonymous: true);
        On(app, "GET", "v0/api/Play/downloadurl/{id:int}", r =>
        {
            if (!Find(r, out var x))
                return Results.NotFound();
            var key = HubStore.NewSecret();
            r.Store.ShareKeys[key] = new ShareKey(r.User, x.Id, DateTime.UtcNow.AddHours(1));
            return Results.Json($"https://{r.Host}/v0/api/Play/downloadshared/{key}");
        });
        On(app, "GET", "v0/api/Play/download/{id:int}", r => Find(r, out var x) ? Results.Bytes(x.Data.ToArray(), "application/octet-stream") : Results.NotFound());

        On(app, "POST", "v0/api/Upload/big/appendurl", r => Results.Text($"https://{r.Host}/v0/api/Upload/big/append"));
        On(app, "GET", "v0/api/Upload/big/appendurl", r => Results.Json($"{r.Host}/v0/api/Upload/big/append"));
        On(app, "POST", "v0/api/Upload/big/create", r =>
        {
            var name = r.Q("filename");
            if (string.IsNullOrEmpty(name) || !long.TryParse(r.Q("filelength"), out var length))
                return Results.BadRequest();
            var x = r.User.Contents.Values.FirstOrDefault(c => c.Name == name);
            if (x != null && r.Q("overrideexisting") != "True")
                return Results.Conflict("a content of that name exists");
            if (x == null)
                r.User.Contents[(x = new Content { Id = r.Store.NextId(), Name = name }).Id] = x;
            x.MimeType = r.Q("mimeType");
            x.Type = r.QInt("assetType");
            x.Creation = new DateTime(long.Parse(r.Q("creationDateTimeTicks") ?? "0"), DateTimeKind.Utc);
            x.Session = new DateTime(long.Parse(r.Q("sessionDateTimeTicks") ?? "0"), DateTimeKind.Utc);
            x.Import = DateTime.UtcNow;
            return StartUpload(x, length);
        });
        On(app, "POST", "v0/api/Upload/big/overwrite", r =>
            Find(r, r.QInt("contentid"), out var x) && long.TryParse(r.Q("filelength"), out var length) ? StartUpload(x, length) : Results.NotFound());
        On(app, "POST", "v0/api/Upload/big/append", r =>
        {
            if (!Find(r, r.QInt("contentid"), out var x) || x.Finalized)
                return Results.NotFound();
            if (x.Data.Length + r.Body.Length > x.DeclaredLength)
                return Results.BadRequest("more bytes than the file length");
            x.Data.Write(r.Body);
            return Results.Json(x.Id);
        });
        On(app, "POST", "v0/api/Upload/big/finalize_syncdatesresponse", r =>
        {
            if (!Find(r, r.QInt("contentid"), out var x) || x.Finalized)
                return Results.NotFound();
            if (x.Data.Length != x.DeclaredLength)
                return Results.Conflict("the upload is incomplete");
            x.Finalized = true;
            x.Upload = x.ContentSync = x.DataSync = DateTime.UtcNow;
            return Results.Json(new { x.Id, ContentSyncTime = x.ContentSync, DataSyncTime = x.DataSync });
        });
        On(app, "POST", "v0/api/Upload/thumb_syncdatesresponse/{id:int}", r =>
        {
            if (!Find(r, out var x) || r.Body.Length == 0)
                return Results.NotFound();
            x.Thumb = r.Body;
            x.ThumbVersion = HubStore.NewSecret();
            x.DataSync = DateTime.UtcNow;
            return Results.Json(new { Path = $"thumbs/{x.Id}/{x.ThumbVersion}", ContentSyncTime = x.ContentSync, DataSyncTime = x.DataSync });
        });
    }

    static void MapAccount(WebApplication app)
    {
        On(app, "GET", "core/v1/AgreementText", r =>
        {
            var language = AgreementTexts.ContainsKey(r.Q("language") ?? "") ? r.Q("language") : "en";
            return Results.Json(new { id = "text-" + language, text = AgreementTexts[language], language, createDate = "2024-01-01T00:00:00Z" });
        }, anonymous: true);
        On(app, "GET", "core/v1/Agreement", r => r.User.Agreement is { } a
            ? Results.Json(new { id = a.Id, confirmed = a.Confirmed, agreementTextId = a.AgreementTextId, createDate = a.Created.ToString("o") })
            : Results.NoContent());
        On(app, "POST", "core/v1/Agreement", r =>
        {
            using var post = JsonDocument.Parse(r.Body);
            if (post.RootElement.ValueKind != JsonValueKind.Object)
                return Results.BadRequest("the confirmation must be a JSON object");
            var textId = post.RootElement.TryGetProperty("agreementTextId", out var t) ? t.GetString() : null;
            if (textId == null || !AgreementTexts.Keys.Any(l => "text-" + l == textId))
                return Results.BadRequest("unknown agreement text");
            r.User.Agreement = new Agreement(HubStore.NewSecret(), post.RootElement.GetProperty("confirmed").GetBoolean(), textId, DateTime.UtcNow);
            return Results.Ok();
        });
        On(app, "GET", "v0/api/Content/userinfo", r => Results.Json(new
        {
            r.User.Id,
            r.User.Name,
            ConfirmAgreement = r.User.Agreement?.Confirmed == true,
            Plans = new[] { new { dbUserPlanId = r.User.Plan.Id, DbUserPlan = new { r.User.Plan.Name, r.User.Plan.ContentCategory, r.User.Plan.SpaceGB } } },
        }));
        On(app, "GET", "core/v1/Limitation", r => Results.Json(new
        {
            SubscriptionName = r.User.Plan.Name,
            Stock = new { MaxDownload = r.User.Plan.StockMaxDownload, MaxResolution = r.User.Plan.StockMaxResolution },
            TTS = new { MaxCharacter = r.User.Plan.TtsMaxCharacter },
            STT = new { MaxSecond = r.User.Plan.SttMaxSecond },
            Hub = new { MaxSpace = r.User.Plan.SpaceGB },
        }));
        On(app, "GET", "core/v1/URL/uiApp", r =>
        {
            string productKey = r.Http.Request.Headers["ProductKey"];
            if (string.IsNullOrEmpty(productKey))
                return Results.BadRequest("ProductKey header missing");
            return Results.Json(new { Link = $"https://{r.Host}/app/autologin?product={Uri.EscapeDataString(productKey)}&code={r.Store.IssueAccessToken(r.User.Name)}" });
        });
    }

    static long Size(this Content x) => x.Data.Length;

    static bool Find(Req r, out Content x) => Find(r, r.Id, out x);

    static bool Find(Req r, int id, out Content x) => r.User.Contents.TryGetValue(id, out x);

    static IEnumerable<T> Page<T>(IEnumerable<T> items, Req r)
    {
        int page = Math.Max(1, r.QInt("page")), size = r.QInt("pagesize") > 0 ? r.QInt("pagesize") : 100;
        return items.Skip((page - 1) * size).Take(size);
    }

    /// <summary>
    /// A page of collections or collection sets, those in parentCollectionSetId's set when it is
    /// given, sorted as sortBy and sorting name.
    /// </summary>
    static IResult FolderPage<T>(Req r, Dictionary<int, T> all, Func<CollectionSet, List<int>> inSet, Func<T, object> json) where T : Folder
    {
        IEnumerable<T> items = all.Values;
        var parent = r.QInt("parentCollectionSetId");
        if (parent >= 0)
            items = r.User.CollectionSets.TryGetValue(parent, out var set) ? items.Where(x => inSet(set).Contains(x.Id)) : Enumerable.Empty<T>();
        Func<T, object> key = r.Q("sortBy") switch { "NAME" => x => x.Name, "CREATIONDATE" => x => x.Created, "UPLOADDATE" => x => x.Changed, _ => x => x.Id };
        items = r.Q("sorting") == "DESC" ? items.OrderByDescending(key) : items.OrderBy(key);
        return Results.Json(Page(items, r).ToDictionary(x => x.Id, json));
    }

    /// <summary>
    /// Deletes a collection or collection set and takes it out of the sets that held it.
    /// </summary>
    static IResult DeleteFolder<T>(Req r, Dictionary<int, T> all, Func<CollectionSet, List<int>> inSet)
    {
        if (!all.Remove(r.Id))
            return Results.NotFound();
        foreach (var set in r.User.CollectionSets.Values)
            inSet(set).Remove(r.Id);
        return Results.Ok();
    }

    static IResult StartUpload(Content x, long length)
    {
        x.DeclaredLength = length;
        x.Data = new MemoryStream();
        x.Finalized = false;
        return Results.Json(x.Id);
    }

    static Keyword KeywordOf(Req r)
    {
        var keyword = r.User.Keywords.Values.FirstOrDefault(k => k.Name == r.Q("keyword"));
        if (keyword == null)
            r.User.Keywords[(keyword = new Keyword(r.Store.NextId(), r.Q("keyword"))).Id] = keyword;
        return keyword;
    }

    static IResult SyncDates(Content x)
    {
        x.DataSync = DateTime.UtcNow;
        return Results.Json(new { ContentSyncTime = x.ContentSync, DataSyncTime = x.DataSync });
    }

    static IResult Rename(Req r, Folder item)
    {
        if (item == null || string.IsNullOrEmpty(r.Q("name")))
            return Results.NotFound();
        item.Name = r.Q("name");
        item.Changed = DateTime.UtcNow;
        return Results.Ok();
    }

    static IResult Link(Req r, bool targetExists, Func<CollectionSet, List<int>> list, int id, bool add)
    {
        if (!targetExists || !r.User.CollectionSets.TryGetValue(r.Id, out var set))
            return Results.NotFound();
        if (add && !list(set).Contains(id))
            list(set).Add(id);
        else if (!add && !list(set).Remove(id))
            return Results.NotFound();
        set.Changed = DateTime.UtcNow;
        return Results.Ok();
    }

    static HashSet<int> Ancestors(User user, int setId)
    {
        var found = new HashSet<int>();
        for (var next = new Queue<int>(new[] { setId }); next.TryDequeue(out var child);)
            foreach (var parent in user.CollectionSets.Values.Where(s => s.ChildSets.Contains(child)))
                if (found.Add(parent.Id))
                    next.Enqueue(parent.Id);
        return found;
    }

    static IResult CollectionLink(Req r, string path) => r.User.Collections.ContainsKey(r.Id)
        ? Results.Json(new { Link = $"https://{r.Host}/{path}/{r.Id}?culture={Uri.EscapeDataString(r.Q("culture") ?? "")}" })
        : Results.NotFound();

    static object Info(User user, Content x) => new
    {
        x.Id,
        BlobName = x.Name,
        x.MimeType,
        x.Type,
        UploadDatetimeUtc = x.Upload,
        CreationDatetimeUtc = x.Creation,
        ImportDatetimeUTC = x.Import,
        SessionDatetimeUtc = x.Session,
        Size = x.Size(),
        x.Finalized,
        ThumbnailVersionIdentifier = x.ThumbVersion,
        MetaData = x.MetaData.Select(m => new { m.Key, m.Value }),
        Collections = user.Collections.Values.SelectMany(col => col.Entries.Where(e => e.ContentId == x.Id).Select(e => new { DbCollectionId = col.Id, e.NameAlias, e.ClipStart, e.ClipEnd })),
        Keywords = x.Keywords.Select(k => new { DbKeywordId = k, DbKeyword = user.Keywords[k] }),
        ContentSyncTimeUtc = x.ContentSync,
        DataSyncTimeUtc = x.DataSync,
    };

    static object CollectionJson(User user, Collection col) => new
    {
        col.Id,
        col.Name,
        CreatedDatetimeUTC = col.Created,
        LastChangeDatetimeUTC = col.Changed,
        Content = col.Entries.Select(e => new { DbContentId = e.ContentId, e.NameAlias, e.ClipStart, e.ClipEnd }),
        CollectionSets = user.CollectionSets.Values.Where(s => s.Collections.Contains(col.Id)).Select(s => new { DbCollectionId = col.Id, DbCollectionSetId = s.Id }),
        Keywords = Array.Empty<object>(),
    };

    static object SetJson(User user, CollectionSet set) => new
    {
        set.Id,
        set.Name,
        CreatedDatetimeUTC = set.Created,
        LastChangeDatetimeUTC = set.Changed,
        Collections = set.Collections.Select(c => new { DbCollectionId = c, DbCollectionSetId = set.Id }),
        ChildCollectionSets = set.ChildSets.Select(c => new { ChildCollectionSetId = c, ParentCollectionSetId = set.Id }),
        ParentCollectionSets = user.CollectionSets.Values.Where(p => p.ChildSets.Contains(set.Id)).Select(p => new { ChildCollectionSetId = set.Id, ParentCollectionSetId = p.Id }),
    };
}
