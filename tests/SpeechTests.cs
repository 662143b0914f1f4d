using System.Runtime.InteropServices;
using Belrinor.Hub.Speech.STT;
using Belrinor.Hub.Speech.STT.Client.Model;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

[Collection("stand-in")]
public class SpeechTests
{
    readonly StandIn _hub;

    public SpeechTests(StandIn hub) => _hub = hub;

    static readonly ProductConfig Product = new() { MajorVersion = "1", MinorVersion = "0", PatchVersion = "0" };
    static readonly STTAudioConfig Pcm = new() { Format = "pcm-16khz-16bit-mono" };

    /// <summary>
    /// 16 kHz 16-bit mono: a tone for the first seconds, then silence.
    /// </summary>
    static byte[] Audio(double toneSeconds, double silentSeconds = 0)
    {
        // The length covers tone and silence at 16000 samples per second, so Audio(0.5, 0.5)
        // yields 16000 samples; entries past the tone stay zero, which is the silence.
        var samples = new short[(int)((toneSeconds + silentSeconds) * 16000)];
        // A 440 Hz sine at amplitude 8000, well inside the short range.
        for (var i = 0; i < toneSeconds * 16000; i++)
            samples[i] = (short)(8000 * Math.Sin(i * 2 * Math.PI * 440 / 16000));
        // Reinterprets the samples as bytes in host byte order, two bytes per sample, so 16000
        // samples become 32000 bytes.
        return MemoryMarshal.AsBytes(samples.AsSpan()).ToArray();
    }

    async Task<SpeechRecognizer> Connected(string user)
    {
        var (_, token) = await _hub.SignIn(user);
        var recognizer = new SpeechRecognizer(new SpeechRecognizerConfig { HubUrl = $"https://{_hub.Host}/stt", ProductKey = "product-7" }, Product, token);
        Assert.Equal(ConnectionState.Connected, await recognizer.Connect(CancellationToken.None));
        return recognizer;
    }

    /// <summary>
    /// WaitAsync throws a TimeoutException after 20 seconds if no event completes the source.
    /// </summary>
    static async Task<T> Within<T>(TaskCompletionSource<T> source) => await source.Task.WaitAsync(TimeSpan.FromSeconds(20));

    [Fact]
    public async Task RecognitionRunsFromStartToStop()
    {
        var recognizer = await Connected("rita");
        var recognizing = new TaskCompletionSource<string>();
        var recognized = new TaskCompletionSource<string>();
        var stopped = new TaskCompletionSource<bool>();
        // TrySetResult keeps only the first text, so later Recognizing updates don't change what
        // is asserted.
        recognizer.Recognizing += r => recognizing.TrySetResult(r.Text);
        recognizer.Recognized += r => recognized.TrySetResult(r.Text);
        recognizer.SessionStopped += () => stopped.TrySetResult(true);

        await recognizer.StartContinuousRecognition(Pcm);
        await recognizer.SendAudio(Audio(0.5, 0.5));
        Assert.Equal("1.00 s of audio, 1 sound(s)", await Within(recognizing));
        await recognizer.SendAudio(Audio(0.5));
        await recognizer.StopContinuousRecognition();

        // The test expects the final result to count both chunks, 1.5 s in all, and the second
        // tone, which comes after the silence, as a second sound.
        Assert.Equal("1.50 s of audio, 2 sound(s)", await Within(recognized));
        Assert.True(await Within(stopped));
        recognizer.Dispose();
        Assert.Equal(ConnectionState.Disconnected, recognizer.GetConnectionState());
    }

    [Fact]
    public async Task TheQuotaWarnsAt80PercentAndCancelsAtTheLimit()
    {
        using var recognizer = await Connected("sam");
        var events = new List<string>();
        var canceled = new TaskCompletionSource<string>();
        recognizer.QuotaWarning += () => events.Add("warning");
        recognizer.QuotaExceeded += () => events.Add("exceeded");
        recognizer.Canceled += r => canceled.TrySetResult(r.Reason);

        await recognizer.StartContinuousRecognition(Pcm);
        // Running totals are 7.9, 8.1 and 11.1 seconds; the test expects the warning after the
        // total passes 80 percent of the quota and the cancel after it passes the limit.
        await recognizer.SendAudio(Audio(7.9));
        await recognizer.SendAudio(Audio(0.2));
        await recognizer.SendAudio(Audio(3));

        Assert.Equal("QuotaExceeded", await Within(canceled));
        Assert.Equal(new[] { "warning", "exceeded" }, events);
    }

    [Fact]
    public async Task RefusedStartsAndConnections()
    {
        using var recognizer = await Connected("tom");
        // An audio config without a Format is refused with an ArgumentNullException wrapped in a
        // plain Exception.
        var noFormat = await Assert.ThrowsAsync<Exception>(() => recognizer.StartContinuousRecognition(new STTAudioConfig()));
        Assert.IsType<ArgumentNullException>(noFormat.InnerException);

        var stranger = new SpeechRecognizer(new SpeechRecognizerConfig { HubUrl = $"https://{_hub.Host}/stt", ProductKey = "product-7" }, Product, "unknown-token");
        var refused = await Assert.ThrowsAsync<Exception>(() => stranger.Connect(CancellationToken.None));
        Assert.Equal("Error Connecting", refused.Message);
        // A token the hub does not know makes Connect throw "Error Connecting", wrapping an HTTP
        // 401 failure.
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpRequestException>(refused.InnerException).StatusCode);
        stranger.Dispose();
    }

    [Fact]
    public async Task TheNativeWrapperDrivesAHeldRecognizer()
    {
        var recognizer = await Connected("uma");
        var recognized = new TaskCompletionSource<string>();
        recognizer.Recognized += r => recognized.TrySetResult(r.Text);
        await recognizer.StartContinuousRecognition(Pcm);
        // Eight bytes of unmanaged memory hold the internal wrapper; the finally block frees them
        // even when an assertion fails.
        var inner = Marshal.AllocHGlobal(8);
        try
        {
            Assert.Equal(ConnectionState.Connected, HandInSendAndStop(inner, recognizer, Audio(0.25)));
            Assert.Equal("0.25 s of audio, 1 sound(s)", await Within(recognized));

            // Destroying the internal wrapper is expected to zero its first eight bytes and to
            // disconnect the recognizer it holds.
            Assert.Equal(0L, Destroy(inner));
            Assert.Equal(ConnectionState.Disconnected, recognizer.GetConnectionState());
        }
        finally
        {
            Marshal.FreeHGlobal(inner);
        }
    }

    /// <summary>
    /// The native host's part: sets up the recognizer root, hands the recognizer in, points a
    /// wrapper at the root and sends a native buffer through it.
    /// </summary>
    static unsafe ConnectionState HandInSendAndStop(nint memory, SpeechRecognizer recognizer, byte[] audio)
    {
        var inner = (InternalSpeechRecognizerWrapper*)memory;
        Module1.ConstructInternalWrapper(inner);
        Module1.AssignRecognizer((msclr.co*)inner, recognizer);
        // The outer wrapper is a single long on the stack whose value is the address of the
        // internal wrapper.
        var wrapper = stackalloc long[] { (long)inner };
        // fixed pins the managed array so its address stays valid during the native call.
        fixed (byte* buffer = audio)
            Module1.SendAudio((SpeechRecognizerWrapper*)wrapper, (sbyte*)buffer, audio.Length);
        var state = Module1.GetConnectionState((SpeechRecognizerWrapper*)wrapper);
        // The state is read before this stop, which is why the caller expects Connected.
        Module1.StopContinuousRecognition((SpeechRecognizerWrapper*)wrapper);
        return state;
    }

    static unsafe long Destroy(nint memory)
    {
        Module1.DestroyInternalWrapper((InternalSpeechRecognizerWrapper*)memory);
        return *(long*)memory;
    }
}
