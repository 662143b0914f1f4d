/*
 * Wraps a SignalR hub connection that streams audio to a speech-to-text service and raises
 * recognition events from the hub's messages. The constructor checks the configs and token, builds
 * a WebSockets-only connection, and routes each named hub message to the event of the same name.
 * Callers then call Connect, then StartContinuousRecognition, which waits up to 30 seconds for
 * SessionStarted. After that they call SendAudio as often as needed, then
 * StopContinuousRecognition. Each public operation rethrows any failure as a plain Exception whose
 * InnerException holds the original error. Dispose sends a stop if the hub is connected, then
 * disposes the connection synchronously.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;
using Belrinor.Hub.Speech.STT.Client.Model;
using System.Threading.Tasks;
using System.Threading;

namespace Belrinor.Hub.Speech.STT
{
    public class SpeechRecognizer : IDisposable
    {
        /// <summary>
        /// Guards Dispose(bool) so that cleanup runs at most once once it has succeeded.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Set by the constructor, which throws before returning if it can't be built. The other
        /// methods therefore dereference it with the null-forgiving operator.
        /// </summary>
        private HubConnection? connection;
        /// <summary>
        /// Kept so that it can be sent with every StartSpeechRecognition request.
        /// </summary>
        private ProductConfig? productConfig;
        /// <summary>
        /// Each event is raised from a hub message handler registered in the constructor, and only
        /// if it has subscribers.
        /// </summary>
        public event Action<SpeechRecognitionCanceledResult>? Canceled;
        public event Action? SessionStarted;
        public event Action? SessionStopped;
        public event Action<SpeechRecognitionResult>? Recognizing;
        public event Action<SpeechRecognitionResult>? Recognized;
        public event Action? QuotaWarning;
        public event Action? QuotaExceeded;

        public SpeechRecognizer(SpeechRecognizerConfig recognizerConfig, ProductConfig productConfig, string token)
        {
            try
            {
                ArgumentNullException.ThrowIfNull(recognizerConfig, nameof(recognizerConfig));
                ArgumentException.ThrowIfNullOrEmpty(recognizerConfig.HubUrl, nameof(recognizerConfig.HubUrl));
                ArgumentException.ThrowIfNullOrEmpty(recognizerConfig.ProductKey, nameof(recognizerConfig.ProductKey));

                ArgumentNullException.ThrowIfNull(productConfig, nameof(productConfig));
                ArgumentException.ThrowIfNullOrEmpty(productConfig.MajorVersion, nameof(productConfig.MajorVersion));
                ArgumentException.ThrowIfNullOrEmpty(productConfig.MinorVersion, nameof(productConfig.MinorVersion));
                ArgumentException.ThrowIfNullOrEmpty(productConfig.PatchVersion, nameof(productConfig.PatchVersion));

                ArgumentException.ThrowIfNullOrEmpty(token, nameof(token));

                this.productConfig = productConfig;

                // Transports restricts the connection to WebSockets with no fallback. The same
                // token is returned each time the client asks for an access token, and ProductKey
                // goes on the connection request as a header.
                connection = new HubConnectionBuilder()
                    .WithUrl(recognizerConfig.HubUrl, options =>
                    {
                        options.AccessTokenProvider = () => Task.FromResult<string?>(token);
                        options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
                        options.Headers.Add("ProductKey", recognizerConfig.ProductKey);
                    })
                    .Build();

                // The string names must match the method names the hub invokes, and payloads are
                // deserialized into the given result types.
                connection.On<SpeechRecognitionCanceledResult>("Canceled", speechRecognitionCanceledResult => Canceled?.Invoke(speechRecognitionCanceledResult));
                connection.On("SessionStarted", () => SessionStarted?.Invoke());
                connection.On("SessionStopped", () => SessionStopped?.Invoke());
                connection.On<SpeechRecognitionResult>("Recognizing", speechRecognitionResult => Recognizing?.Invoke(speechRecognitionResult));
                connection.On<SpeechRecognitionResult>("Recognized", speechRecognitionResult => Recognized?.Invoke(speechRecognitionResult));
                connection.On("QuotaWarning", () => QuotaWarning?.Invoke());
                connection.On("QuotaExceeded", () => QuotaExceeded?.Invoke());
            }
            catch (Exception ex)
            {
                throw new Exception("Error starting continuous recognition", ex);
            }
        }

        /// <summary>
        /// Maps the SignalR state onto the library's own enum, so callers need no SignalR
        /// reference. An unmapped state throws NotImplementedException.
        /// </summary>
        public ConnectionState GetConnectionState()
        {
            if (connection == null)
            {
                return ConnectionState.Disconnected;
            }

            return connection.State switch
            {
                HubConnectionState.Connected => ConnectionState.Connected,
                HubConnectionState.Connecting => ConnectionState.Connecting,
                HubConnectionState.Disconnected => ConnectionState.Disconnected,
                HubConnectionState.Reconnecting => ConnectionState.Reconnecting,
                _ => throw new NotImplementedException("Unrecognized connection.State value.")
            };
        }

        /// <summary>
        /// The token cancels only the start attempt. The returned state is read right after
        /// StartAsync completes.
        /// </summary>
        public async Task<ConnectionState> Connect(CancellationToken token)
        {
            try
            {
                await connection!.StartAsync(token);
                return GetConnectionState();
            }
            catch (Exception ex)
            {
                throw new Exception("Error Connecting", ex);
            }
        }

        public async Task StartContinuousRecognition(STTAudioConfig audioConfig)
        {
            try
            {
                ArgumentNullException.ThrowIfNull(audioConfig, nameof(audioConfig));
                ArgumentNullException.ThrowIfNull(audioConfig.Format, nameof(audioConfig.Format));
                
                // TrySetResult is used so that a second SessionStarted before unsubscribing does
                // nothing instead of throwing.
                var sessionStartedTaskSource = new TaskCompletionSource<bool>();

                Action sessionStartedHandler = () => 
                {
                    sessionStartedTaskSource.TrySetResult(true);
                };

                // Subscribing before SendAsync ensures that a SessionStarted arriving quickly
                // after the request is not missed.
                SessionStarted += sessionStartedHandler;
                try
                {
                    await connection!.SendAsync("StartSpeechRecognition", audioConfig, productConfig);

                    // Wait for the 'SessionStarted' event or timeout.
                    if (await Task.WhenAny(sessionStartedTaskSource.Task, Task.Delay(TimeSpan.FromSeconds(30))) != sessionStartedTaskSource.Task)
                    {
                        // Raised when the 30-second delay finishes first. The outer catch wraps
                        // it, so callers find the TimeoutException as the InnerException.
                        throw new TimeoutException("SessionStarted event not received.");
                    }
                }
                finally
                {
                    // Removes the temporary handler on every path, so repeated starts don't pile
                    // up handlers on SessionStarted.
                    SessionStarted -= sessionStartedHandler;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error starting continuous recognition", ex);
            }
        }

        public async Task StopContinuousRecognition()
        {
            try
            {
               // SendAsync returns once the message is sent and does not wait for the hub; the end
               // of the session is signalled separately by SessionStopped.
               await connection!.SendAsync("StopSpeechRecognition");
            }
            catch (Exception ex)
            {
                throw new Exception("Error stopping continuous recognition", ex);
            }
        }

        public async Task SendAudio(byte[] audioBuffer)
        {
            try
            {
                ArgumentNullException.ThrowIfNull(audioBuffer, nameof(audioBuffer));
                // Each buffer goes out as one hub message, in the order these calls are awaited.
                await connection!.SendAsync("SendAudio", audioBuffer);
            }
            catch (Exception ex)
            {
                throw new Exception("Error sending audio data", ex);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A call from the finalizer passes false, which skips the hub cleanup and only sets the
        /// flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag is set only after stop and dispose succeed, so if either throws, a
            // later Dispose call tries again. Stop is sent only over a connected hub.
            if (!disposed)
            {
                if (disposing)
                {
                    try
                    {
                        // Blocks on the async calls so that cleanup can run inside the synchronous
                        // Dispose pattern.
                        if (GetConnectionState() == ConnectionState.Connected)
                            StopContinuousRecognition().GetAwaiter().GetResult();
                        connection?.DisposeAsync().GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error disposing SpeechRecognizer", ex);
                    }
                }

                disposed = true;
            }
        }

        /// <summary>
        /// The finalizer touches no managed objects, because the connection may already have been
        /// finalized.
        /// </summary>
        ~SpeechRecognizer()
        {
            Dispose(false);
        }
    }
}
