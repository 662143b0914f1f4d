namespace Belrinor.Hub.Speech.STT.Client.Model
{
    /// <summary>
    /// The audio that SendAudio delivers.
    /// </summary>
    public class STTAudioConfig
    {
        /// <summary>
        /// Names the audio format, e.g. "pcm-16khz-16bit-mono".
        /// </summary>
        public string Format { get; set; }
    }
}
