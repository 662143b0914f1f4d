// One pass through the SDK's jobs against the hub stand-in (stubs/HubStandIn), doing a caller's
// part and no more. Start it with example/run.sh.
using System.Runtime.InteropServices;
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Api.Data;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.OpenIdConnectAuth;
using Belrinor.Hub.Speech.STT;
using Belrinor.Hub.Speech.STT.Client.Model;
using EnumerationOptions = Belrinor.Hub.Sdk.Api.Helpers.EnumerationOptions;

// The first argument is host and port. The local API wrapper below splits this text on ':' and
// int.Parses the second part, so a host given without a port makes that line throw.
var host = args.Length > 0 ? args[0] : "localhost:5443";

// 10. Log
ConfigSettings.Instance.LogFilePath = Path.Combine(Path.GetTempPath(), "hub-example", "example.log");
// The log path was changed before this first entry is written, so the entry goes to the example's
// own log file.
Log.Instance.Info("example started");
// Reads back the file at the path just set and prints its last line. ReadLines throws if the file
// is missing, and Last() throws on an empty file, so this line fails unless the entry reached that
// file.
Console.WriteLine($"log: {File.ReadLines(ConfigSettings.Instance.LogFilePath).Last()}");

// 1. Sign in through the provider; the sign-in page follows the authorize URI to its redirect.
// The token cache file lies under the example's build folder.
var authSettings = new Belrinor.Hub.Sdk.OpenIdConnectAuth.Settings
{
    ApiHostName = host,
    Authority = $"https://{host}/tfp/example.tenant/B2C_1_signin",
    ClientId = "6f1c2a40-0000-4000-8000-000000000002",
    RedirectUrl = "https://localhost/signin-callback",
    Scopes = new[] { "https://identity.example/hub/content.read" },
    UserTokenCacheFilePath = Path.Combine(AppContext.BaseDirectory, "token-cache", "tokens.bin"),
};
var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(authSettings);
ExternalWebLogin.UserLogin signInPage = async (authorize, redirect, cancellationToken) =>
{
    using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
    // Acts as the user's browser. It requests the authorize URI with redirects turned off and
    // returns the Location header of the answer, which is null when there is none. The hint is
    // joined with '&', so the authorize URI must already carry a query.
    return (await http.GetAsync(authorize + "&login_hint=example", cancellationToken)).Headers.Location;
};
provider.SetOverrideScope(BelrinorHubOpenIdConnectAuthenticationProvider.eScope.FromConfig);
Console.WriteLine($"sign-in: {await provider.Login(signInPage)}, auto-login active: {await provider.GetIsAutoLoginActive()}");
var token = await provider.GetToken();
// token[..8] throws if the token has fewer than eight characters.
Console.WriteLine($"token: {token[..8]}..., user: {(await provider.GetUserInfo()).Name}, plans: {string.Join(", ", (await provider.GetPlans()).Select(p => $"{p.Name} {p.ContentCategory} {p.SpaceGB} GB"))}");
Console.WriteLine($"auto-login url: {await provider.GetAutoLoginUrl("example-product")}");

var settings = new Belrinor.Hub.Sdk.Api.Settings { ApiHostName = host, OcpApimSubscriptionKey = "example" };
var content = new ContentApiWrapper(settings);
var upload = new UploadApiWrapper(settings);
var play = new PlayApiWrapper(settings);

// 8. Upload
var folder = Path.Combine(Path.GetTempPath(), "hub-example", Guid.NewGuid().ToString("N"));
// A GUID-named folder keeps each run's local files apart from earlier runs.
Directory.CreateDirectory(folder);
var photo = Path.Combine(folder, "harbour.jpg");
// Builds 5000 bytes counting 0 to 255 over and over, because the (byte) cast wraps 256 to 0. The
// later download is compared with this array byte for byte.
var photoBytes = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
File.WriteAllBytes(photo, photoBytes);
Console.WriteLine($"append urls: {await upload.GetUploadAppendUrl(token)} / {await upload.GetAppendUrl(token)}");
var photoId = await upload.Create(token, AssetType.PHOTO, photo, false);
var chunk = new byte[4096];
Array.Copy(photoBytes, chunk, 3000);
// Only the first 3000 bytes of the 4096-byte chunk were filled, and 3000 is passed as the count.
// The next append sends bytes 3000 to 4999, so the two appends together make up the file's 5000
// bytes.
await upload.Append(token, photoId, chunk, 3000);
await upload.Append(token, photoId, photoBytes[3000..]);
var finalized = await upload.Finalize(token, photoId);
Console.WriteLine($"uploaded {photo} as {finalized.Id}, synced {finalized.ContentSyncTime:o}");
Console.WriteLine($"thumbnail: {(await upload.Thumbnail(token, photoId, new byte[] { 0xFF, 0xD8, 0xFF })).Path}");
var note = Path.Combine(folder, "note.mp3");
File.WriteAllText(note, "first take");
// The note goes through create, append and finalize once. Overwrite then restarts it under the
// same id, and it is appended and finalized again.
var noteId = await upload.Create(token, AssetType.AUDIO, note, true);
await upload.Append(token, noteId, File.ReadAllBytes(note));
await upload.Finalize(token, noteId);
File.WriteAllText(note, "second take");
await upload.Overwrite(token, noteId, note);
await upload.Append(token, noteId, File.ReadAllBytes(note));
await upload.Finalize(token, noteId);
// "first take" is 10 bytes and "second take" is 11 in UTF-8, so a printed size of 11 shows that
// the second upload replaced the first.
Console.WriteLine($"overwrote {noteId}: {(await content.GetContentInfo(token, noteId)).Size} bytes");

// 2. Content
var info = await content.GetContentInfo(token, photoId);
Console.WriteLine($"content {info.Id}: {info.BlobName} {info.MimeType} {info.Size} bytes");
await content.SetMetaData(token, photoId, new HubContentMetaData { Key = "place", Value = "harbour" });
Console.WriteLine($"metadata: {string.Join(", ", (await content.GetContentInfo(token, photoId)).MetaData.Select(m => m.Key + "=" + m.Value))}");
await content.ClearMetaData(token, photoId);
// Page 1 holds at most 10 items, sorted by size in descending order, so the 5000-byte photo is
// listed before the 11-byte note. The -1 sets no parent collection.
var page = await content.GetContentPage(token, 1, 10, default, ContentSortBy.SIZE, ContentSorting.DESC, -1, new EnumerationOptions { EnumScope = EnumerationOptions.Scope.Recursive });
Console.WriteLine($"page by size: {string.Join(", ", page.Select(x => $"{x.BlobName} ({x.Size})"))}");
var thumbnail = await content.DownloadThumbnail(token, photoId, Path.Combine(folder, "thumb.jpg"));
// The audio never got a thumbnail. The example expects null back in that case rather than an
// exception.
Console.WriteLine($"thumbnail at {thumbnail}, none for the audio: {await content.DownloadThumbnail(token, noteId, Path.Combine(folder, "none.jpg")) == null}");
var storage = await content.GetStorageInfo(token);
// Both values are dictionaries keyed by category, and summing each one gives a single figure
// across all categories.
Console.WriteLine($"storage: {storage.usedSpace.Values.Sum()} of {storage.totalSpace.Values.Sum()} bytes");

// 3. Keywords
await content.CreateKeyword(token, "sea");
// "sea" was created beforehand. "boats" is named only here, so the keyword exists only if
// AddKeyword creates it.
await content.AddKeyword(token, photoId, "sea");
await content.AddKeyword(token, photoId, "boats");
Console.WriteLine($"keywords: {string.Join(", ", (await content.GetKeywords(token)).Select(k => k.Name))}; on the photo: {string.Join(", ", (await content.GetKeywords(token, photoId)).Select(k => k.Name))}");
await content.DeleteKeyword(token, "boats");
await content.RemoveKeywords(token, photoId);
// DeleteKeyword drops "boats" everywhere and RemoveKeywords clears the photo's rest. The expected
// result is 0 keywords on the photo and 1, "sea", in all.
Console.WriteLine($"after removing: {(await content.GetKeywords(token, photoId)).Count} on the photo, {(await content.GetKeywords(token)).Count} in all");

// 4. Collections
var trip = await content.CreateCollection(token, "trip");
// Adds the photo with clip start and end both 0 and "the harbour" as its alias within the
// collection.
await content.AddContentToCollection(token, photoId, trip, 0, 0, "the harbour");
await content.RenameCollection(token, trip, "summer trip");
var collection = await content.GetCollection(token, trip);
Console.WriteLine($"collection {collection.Id}: {collection.Name} with {string.Join(", ", collection.Content.Select(c => c.NameAlias))}");
Console.WriteLine($"content in it: {string.Join(", ", (await content.GetContentPage(token, 1, 10, parentCollectionId: trip)).Select(x => x.BlobName))}");
// A second wrapper whose settings also name a local API host and port, both taken from the same
// host:port text. Its collection page is requested through that host.
var local = new ContentApiWrapper(new Belrinor.Hub.Sdk.Api.Settings { ApiHostName = host, LocalApiHostName = host.Split(':')[0], LocalApiHostPort = int.Parse(host.Split(':')[1]) });
Console.WriteLine($"collections through the local API host: {string.Join(", ", (await local.GetCollectionPage(token)).Values.Select(c => c.Name))}");
await content.RemoveHubFileFromCollection(token, photoId, trip);

// 5. Collection sets
var year = await content.CreateCollectionSet(token, "2024");
var summer = await content.CreateCollectionSet(token, "summer");
await content.AddCollectionSetToCollectionSet(token, summer, year);
// Builds the chain year ⊃ summer ⊃ trip: a set inside a set, and a collection inside the inner
// set.
await content.AddCollectionToCollectionSet(token, trip, summer);
await new ContentApi(settings).RenameCollectionSet(token, summer, "summer holidays");
var set = await content.GetCollectionSet(token, year);
Console.WriteLine($"set {set.Name} holds sets {string.Join(", ", set.ChildCollectionSets.Select(c => c.ChildCollectionSetId))}; {(await content.GetCollectionSet(token, summer)).Name} holds collections {string.Join(", ", (await content.GetCollectionPage(token, parentCollectionSetId: summer)).Keys)}");
Console.WriteLine($"set page: {string.Join(", ", (await content.GetCollectionSetPage(token)).Values.Select(s => s.Name))}");
await content.RemoveCollectionFromCollectionSet(token, trip, summer);
await content.RemoveCollectionSetFromCollectionSet(token, summer, year);
await content.DeleteCollectionSet(token, summer);
// The links are undone in the reverse order of their creation before the sets are deleted, the
// inner set first.
await content.DeleteCollectionSet(token, year);

// 6. Share admin, quick-upload and share-manager URLs
var api = new ContentApi(settings);
Console.WriteLine($"share admin: {await api.GetShareAdminUrl(token, trip, "en")}");
Console.WriteLine($"quick upload: {await api.GetQuickUploadUrl(token, trip, "en")}");
Console.WriteLine($"share manager: {await api.GetShareManagerUrl(token, trip, "en")}");
await content.DeleteCollection(token, trip);

// 7. Play
var shareKey = await play.GetShareKey(token, noteId, 60);
Console.WriteLine($"shared download: \"{await play.DownloadShared(shareKey)}\", download url: {await play.GetDownloadUrl(token, noteId)}");
// Subscribed before the download so that every progress report is seen. P0 prints a fraction such
// as 0.5 as a whole percent.
play.DownloadProgressChanged += (_, e) => Console.WriteLine($"download progress: {e.Progress:P0}");
var copy = Path.Combine(folder, "copy.jpg");
// Passes the expected length, the 5000 bytes uploaded, along with the target path.
await play.Download(token, photoId, photoBytes.Length, copy);
Console.WriteLine($"downloaded {new FileInfo(copy).Length} bytes, same as uploaded: {File.ReadAllBytes(copy).SequenceEqual(photoBytes)}");
using (var cancel = new CancellationTokenSource())
{
    cancel.Cancel();
    // The source is cancelled before the call, so the download is expected to end at once with
    // TaskCanceledException. A plain OperationCanceledException, the base type, would not be
    // caught here.
    try { await play.Download(token, photoId, photoBytes.Length, copy, cancellationToken: cancel.Token); }
    catch (TaskCanceledException) { Console.WriteLine("cancelled download stopped"); }
}

// 9. Agreement, user info and limitations
var agreement = new UserAgreementApiWrapper(settings);
// Prints only the text up to the first '\n', alongside the confirmation state before confirming.
Console.WriteLine($"agreement text: {(await agreement.GetAgreementText("en")).Split('\n')[0]}; confirmed: {await agreement.GetAgreementConfirmation(token)}");
await agreement.ConfirmAgreement(token, true);
Console.WriteLine($"confirmed now: {await agreement.GetAgreementConfirmation(token)}");
var userInfoApi = new UserInfoApi(settings);
var limitation = await userInfoApi.GetLimitations(token);
Console.WriteLine($"user {(await userInfoApi.GetUserInfo(token)).Name}: plan {limitation.SubscriptionName}, {limitation.Hub.MaxSpaceByte} bytes, {limitation.STT.MaxSecond} s of speech");

await content.Delete(token, noteId);
// After the note is deleted, the page should list only the photo.
Console.WriteLine($"deleted {noteId}; left: {string.Join(", ", (await content.GetContentPage(token, 1, 10)).Select(x => x.BlobName))}");

// 11. Speech
var speechConfig = new SpeechRecognizerConfig { HubUrl = $"https://{host}/stt", ProductKey = "example-product" };
var product = new ProductConfig { MajorVersion = "1", MinorVersion = "0", PatchVersion = "0" };
var audioConfig = new STTAudioConfig { Format = "pcm-16khz-16bit-mono" };
// 16000 samples of 16-bit audio make one second at 16 kHz, matching the format named above. The
// first 8000 samples, half a second, carry a 440 Hz sine of amplitude 8000, and the rest stay 0.
var tone = new short[16000];
for (var i = 0; i < 8000; i++)
    tone[i] = (short)(8000 * Math.Sin(i * 2 * Math.PI * 440 / 16000));
// AsBytes reinterprets the 16000 shorts as 32000 bytes in the machine's byte order and copies them
// into an array.
var second = MemoryMarshal.AsBytes(tone.AsSpan()).ToArray();
var stopped = new TaskCompletionSource();
using (var recognizer = new SpeechRecognizer(speechConfig, product, token))
{
    recognizer.Recognizing += r => Console.WriteLine($"recognizing: {r.Text}");
    recognizer.Recognized += r => Console.WriteLine($"recognized: {r.Text}");
    // TrySetResult is used because a second SessionStopped would make SetResult throw.
    recognizer.SessionStopped += () => stopped.TrySetResult();
    recognizer.QuotaWarning += () => Console.WriteLine("quota warning");
    recognizer.QuotaExceeded += () => Console.WriteLine("quota exceeded");
    recognizer.Canceled += r => Console.WriteLine($"canceled: {r.Reason}");
    Console.WriteLine($"speech hub: {await recognizer.Connect(CancellationToken.None)}");
    await recognizer.StartContinuousRecognition(audioConfig);
    await recognizer.SendAudio(second);
    // The same second of audio is sent twice, giving two seconds in all.
    await recognizer.SendAudio(second);
    await recognizer.StopContinuousRecognition();
    // Waits for SessionStopped. WaitAsync throws TimeoutException if it does not arrive within 20
    // seconds.
    await stopped.Task.WaitAsync(TimeSpan.FromSeconds(20));
    Console.WriteLine($"state: {recognizer.GetConnectionState()}");
}

// 12. The native wrapper (Module1): the native host's part.
var held = new SpeechRecognizer(speechConfig, product, token);
var heard = new TaskCompletionSource<string>();
held.Recognized += r => heard.TrySetResult(r.Text);
held.Canceled += r => Console.WriteLine($"canceled: {r.Reason}");
await held.Connect(CancellationToken.None);
await held.StartContinuousRecognition(audioConfig);
// Makes room for two 8-byte slots: the InternalSpeechRecognizerWrapper at the start, then the
// SpeechRecognizerWrapper. AllocHGlobal does not zero this memory.
var native = Marshal.AllocHGlobal(sizeof(long) * 2);
Console.WriteLine($"native wrapper state: {NativeHost.HandInAndSend(native, held, second)}");
// Waits up to 20 seconds for the first Recognized text, which comes from the audio sent through
// the wrapper.
Console.WriteLine($"native wrapper recognized: {await heard.Task.WaitAsync(TimeSpan.FromSeconds(20))}");
NativeHost.Destroy(native);
Console.WriteLine($"after destroy: {held.GetConnectionState()}");
// The memory is freed only after Destroy, which works on the wrapper stored in it.
Marshal.FreeHGlobal(native);
NativeHost.UseTokenManager();

// A second provider with the same cache file, as after a restart; then sign out.
Console.WriteLine($"second provider, auto-login active from the cache file: {await new BelrinorHubOpenIdConnectAuthenticationProvider(authSettings).GetIsAutoLoginActive()}");
await provider.Logout();
// The token is printed in quotes so that an empty token after logout is visible.
Console.WriteLine($"signed out, token: \"{await provider.GetToken()}\", auto-login active: {await provider.GetIsAutoLoginActive()}");

/// <summary>
/// What a native host does with Module1's functions.
/// </summary>
static unsafe class NativeHost
{
    /// <summary>
    /// memory: an InternalSpeechRecognizerWrapper, then the SpeechRecognizerWrapper pointing at it.
    /// </summary>
    public static ConnectionState HandInAndSend(nint memory, SpeechRecognizer recognizer, byte[] audio)
    {
        var inner = (InternalSpeechRecognizerWrapper*)memory;
        // The wrapper sits 8 bytes after the inner root, in the second slot of the block.
        var wrapper = (SpeechRecognizerWrapper*)(memory + sizeof(long));
        // The inner root is constructed before a recognizer is assigned, since its slot starts as
        // uninitialized memory.
        Module1.ConstructInternalWrapper(inner);
        // The inner root is passed as a msclr.co root; both are a single 8-byte handle slot.
        Module1.AssignRecognizer((msclr.co*)inner, recognizer);
        *(long*)wrapper = (long)inner;
        // The wrapper's slot now holds the inner root's address. fixed pins the audio array so
        // that the pointer given to SendAudio stays valid during the call.
        fixed (byte* buffer = audio)
            Module1.SendAudio(wrapper, (sbyte*)buffer, audio.Length);
        // The state is read before recognition is stopped, and that earlier state is what gets
        // returned.
        var state = Module1.GetConnectionState(wrapper);
        Module1.StopContinuousRecognition(wrapper);
        return state;
    }

    public static void Destroy(nint memory) => Module1.DestroyInternalWrapper((InternalSpeechRecognizerWrapper*)memory);

    public static void UseTokenManager()
    {
        // Allocates 16 bytes on this method's stack, the size of CancellationTokenSourceManager.
        // The manager must therefore be destroyed before the method returns, which the last call
        // does.
        var manager = stackalloc byte[sizeof(CancellationTokenSourceManager)];
        var sources = new Dictionary<long, CancellationTokenSource> { [1] = new CancellationTokenSource() };
        // The dictionary's handle goes into the manager's first slot, which the msclr.cn cast
        // addresses.
        Module1.ConstructDictionaryRoot((msclr.cn*)manager, sources);
        var self = (CancellationTokenSourceManager*)manager;
        Module1.CancelToken(self, 1);
        // Source 1 was just cancelled. Key 2 was never added, so the contains check is expected to
        // be false.
        Console.WriteLine($"token manager: source 1 cancelled {Module1.GetCancellationTokenSource(self, 1).IsCancellationRequested}, contains 2 {Module1.ContainsCancellationToken(self, 2)}");
        Module1.RemoveCancellationTokenSource(self, 1);
        // After removal, key 1 is expected to be gone as well.
        Console.WriteLine($"after remove, contains 1: {Module1.ContainsCancellationToken(self, 1)}");
        Module1.DestroyTokenSourceManager(self);
    }
}
