namespace Belrinor.Hub.Speech.STT.Client.Model
{
    /// <summary>
    /// Where the speech hub is and which product connects to it.
    /// </summary>
    public class SpeechRecognizerConfig
    {
        public string HubUrl { get; set; }
        public string ProductKey { get; set; }
    }
}
