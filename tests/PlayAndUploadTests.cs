/*
 * Covers download, sharing and upload against the StandIn hub. Content goes up through
 * ContentTests.Upload or UploadApiWrapper, and comes back by share key, by download URL or by
 * Download into a file with progress events and cancellation. Later tests walk the upload sequence
 * of Create, Append and Finalize, then Overwrite, and check the refusals the client depends on.
 */
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Api.Data;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

[Collection("stand-in")]
public class PlayAndUploadTests
{
    readonly StandIn _hub;

    public PlayAndUploadTests(StandIn hub) => _hub = hub;

    /// <summary>
    /// Each file gets the .mp4 extension. The video test expects the MIME type video/mp4 for such a
    /// file.
    /// </summary>
    static string TempFile(byte[] data)
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp4");
        File.WriteAllBytes(path, data);
        return path;
    }

    [Fact]
    public async Task ShareKeysDownloadUrlsAndDownloads()
    {
        var (_, token) = await _hub.SignIn("kai");
        var settings = _hub.ApiSettings();
        var text = System.Text.Encoding.UTF8.GetBytes("shared words");
        var id = await ContentTests.Upload(settings, token, "words.txt", text);
        var play = new PlayApiWrapper(settings);

        // A share key alone is enough to fetch the content, and DownloadShared returns it as text.
        Assert.Equal("shared words", await play.DownloadShared(await play.GetShareKey(token, id)));
        var url = await play.GetDownloadUrl(token, id);
        using (var http = new HttpClient())
            Assert.Equal("shared words", await http.GetStringAsync(url));

        var progress = new List<double>();
        play.DownloadProgressChanged += (_, e) => progress.Add(e.Progress);
        var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        await play.Download(token, id, text.Length, target);

        Assert.Equal(text, File.ReadAllBytes(target));
        // The last progress event must report 1.0 once the whole file is written.
        Assert.Equal(1.0, progress.Last());
    }

    [Fact]
    public async Task AnExpiredShareKeyIsRefused()
    {
        var (_, token) = await _hub.SignIn("lea");
        var settings = _hub.ApiSettings();
        var play = new PlayApiWrapper(settings);
        var id = await ContentTests.Upload(settings, token, "old.txt", new byte[] { 65 });

        // A lifetime of 0 seconds lets the key expire at once, and the 50 ms wait puts the
        // download past that point.
        var key = await play.GetShareKey(token, id, seconds: 0);
        await Task.Delay(50);

        await Assert.ThrowsAsync<MxHubApiException>(() => play.DownloadShared(key));
        // A permanent key is still accepted despite the 0-second lifetime.
        Assert.Equal("A", await play.DownloadShared(await play.GetShareKey(token, id, seconds: 0, permanent: true)));
    }

    [Fact]
    public async Task ADownloadStopsWhenCancelled()
    {
        var (_, token) = await _hub.SignIn("max");
        var settings = _hub.ApiSettings();
        // 8 << 20 = 8388608 bytes is large enough that the download reports progress before it
        // ends. The handler cancels at that first report, so exactly one value below 1 is expected
        // and the file stays short.
        var data = new byte[8 << 20];
        var id = await ContentTests.Upload(settings, token, "big.bin", data);
        var play = new PlayApiWrapper(settings);
        using var cancel = new CancellationTokenSource();
        var progress = new List<double>();
        play.DownloadProgressChanged += (_, e) => { progress.Add(e.Progress); cancel.Cancel(); };

        var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
        await Assert.ThrowsAsync<TaskCanceledException>(() => play.Download(token, id, data.Length, target, cancellationToken: cancel.Token));

        Assert.Single(progress);
        Assert.True(progress[0] < 1);
        Assert.True(new FileInfo(target).Length < data.Length);
    }

    [Fact]
    public async Task UploadsAreCreatedAppendedFinalizedOverwrittenAndGetAThumbnail()
    {
        var (_, token) = await _hub.SignIn("nia");
        var settings = _hub.ApiSettings();
        var upload = new UploadApiWrapper(settings);
        var content = new ContentApiWrapper(settings);
        // The bytes run 0 to 255 and repeat, so a part sent twice or out of order would change the
        // stored content.
        var data = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
        var path = TempFile(data);

        Assert.Equal(await upload.GetUploadAppendUrl(token), await upload.GetAppendUrl(token));
        var id = await upload.Create(token, AssetType.VIDEO, path, false);
        var buffer = new byte[800];
        // Only the first 600 of the 800 buffer bytes hold data. Passing 600 as the size sends just
        // those, and the next Append adds the other 400, for 1000 in all.
        Array.Copy(data, buffer, 600);
        Assert.Equal(id, await upload.Append(token, id, buffer, 600));
        Assert.Equal(id, await upload.Append(token, id, data[600..]));
        var finished = await upload.Finalize(token, id);
        Assert.Equal(id, finished.Id);

        var info = await content.GetContentInfo(token, id);
        Assert.Equal((AssetType.VIDEO, "video/mp4", 1000L), (info.Type, info.MimeType, info.Size));
        // A second Create from the same path is refused once that content exists.
        await Assert.ThrowsAsync<MxHubApiException>(() => upload.Create(token, AssetType.VIDEO, path, false));

        File.WriteAllBytes(path, new byte[] { 9, 9 });
        // Overwrite keeps the id and restarts the upload, so Append and Finalize are needed again
        // before the size reads 2.
        Assert.Equal(id, await upload.Overwrite(token, id, path));
        await upload.Append(token, id, new byte[] { 9, 9 });
        await upload.Finalize(token, id);
        Assert.Equal(2, (await content.GetContentInfo(token, id)).Size);

        var thumb = await upload.Thumbnail(token, id, new byte[] { 7 });
        Assert.False(string.IsNullOrEmpty(thumb.Path));
        // The thumbnail's sync time must not be earlier than the one Finalize returned.
        Assert.True(thumb.DataSyncTime >= finished.DataSyncTime);
    }

    [Fact]
    public async Task UploadRulesTheClientRestsOn()
    {
        var (_, token) = await _hub.SignIn("ole");
        var settings = _hub.ApiSettings();
        var api = new UploadApi(settings);
        var path = TempFile(new byte[10]);
        // A 10-byte file is created as AUDIO, which limits the appends below to 10 bytes.
        var id = await api.Create(token, AssetType.AUDIO, path, false);

        // The append host is asked for once: a later call with a bad token still has it.
        var appendUrl = await api.GetAppendUrl(token);
        Assert.Equal(appendUrl, await api.GetAppendUrl("not-a-token"));
        // Only the first size bytes of the buffer go out: 10 of 12 fit the file, 12 would not.
        await Assert.ThrowsAsync<MxHubApiException>(() => api.Append(token, id, new byte[12]));
        await api.Append(token, id, new byte[12], 10);
        // Finalize refuses a content that has no upload in progress.
        await Assert.ThrowsAsync<MxHubApiException>(() => api.Finalize(token, id + 1000));
        await api.Finalize(token, id);
        // A second Finalize of the same id is refused too, since the first one ended its upload.
        await Assert.ThrowsAsync<MxHubApiException>(() => api.Finalize(token, id));
    }
}
