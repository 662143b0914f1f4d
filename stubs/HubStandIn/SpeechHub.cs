// Stands in for the speech-to-text hub (no served package recognises speech): a SignalR hub at
// /stt that needs the bearer token of the sign-in stand-in and a ProductKey header. The text it
// answers is computed from the audio received so far, counted as 16 kHz 16-bit mono; the user's
// usage is held against the plan's STT MaxSecond (QuotaWarning at 80%, QuotaExceeded and Canceled
// at 100%).
using Microsoft.AspNetCore.SignalR;

namespace HubStandIn;

public class AudioConfig
{
    public string Format { get; set; }
}

public class SpeechHub : Hub
{
    const int BytesPerSecond = 16000 * 2;
    readonly HubStore _store;

    public SpeechHub(HubStore store) => _store = store;

    public static void Map(WebApplication app)
    {
        app.UseWhen(c => c.Request.Path.StartsWithSegments("/stt"), branch => branch.Use(async (c, next) =>
        {
            string token = c.Request.Query["access_token"];
            var user = c.RequestServices.GetRequiredService<HubStore>().UserOfAccessToken(string.IsNullOrEmpty(token) ? c.Request.Headers.Authorization.ToString() : token);
            if (user == null || string.IsNullOrEmpty(c.Request.Headers["ProductKey"]))
            {
                c.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            c.Items["user"] = user;
            await next();
        }));
        app.MapHub<SpeechHub>("/stt");
    }

    User CurrentUser => (User)Context.GetHttpContext().Items["user"];

    public async Task StartSpeechRecognition(AudioConfig audioConfig, object productConfig)
    {
        if (string.IsNullOrEmpty(audioConfig?.Format))
            throw new HubException("an audio format is required");
        Context.Items["audio"] = new MemoryStream();
        await Clients.Caller.SendAsync("SessionStarted");
    }

    public async Task SendAudio(byte[] audio)
    {
        if (Context.Items["audio"] is not MemoryStream received)
            return;
        var user = CurrentUser;
        long before, after, limit = (long)user.Plan.SttMaxSecond * BytesPerSecond;
        lock (user)
        {
            before = user.SttBytes;
            after = user.SttBytes = Math.Min(limit, before + audio.Length);
        }
        received.Write(audio, 0, (int)(after - before));
        await Clients.Caller.SendAsync("Recognizing", new { Text = Describe(received) });
        if (before < limit * 8 / 10 && after >= limit * 8 / 10)
            await Clients.Caller.SendAsync("QuotaWarning");
        if (after >= limit)
        {
            Context.Items.Remove("audio");
            await Clients.Caller.SendAsync("QuotaExceeded");
            await Clients.Caller.SendAsync("Canceled", new { Reason = "QuotaExceeded" });
        }
    }

    public async Task StopSpeechRecognition()
    {
        if (Context.Items["audio"] is MemoryStream received)
            await Clients.Caller.SendAsync("Recognized", new { Text = Describe(received) });
        Context.Items.Remove("audio");
        await Clients.Caller.SendAsync("SessionStopped");
    }

    /// <summary>
    /// The length of the audio and how many stretches of sound, parted by 0.2 s of silence, it
    /// holds.
    /// </summary>
    static string Describe(MemoryStream audio)
    {
        var samples = audio.GetBuffer();
        int sounds = 0, quiet = 3200;
        for (var i = 0; i + 1 < audio.Length; i += 2)
        {
            var loud = Math.Abs((int)BitConverter.ToInt16(samples, i)) > 1000;
            if (loud && quiet >= 3200)
                sounds++;
            quiet = loud ? 0 : quiet + 1;
        }
        return $"{audio.Length / (double)BytesPerSecond:0.00} s of audio, {sounds} sound(s)";
    }
}
