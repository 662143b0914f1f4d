namespace Belrinor.Hub.Speech.STT.Client.Model
{
    /// <summary>
    /// Text recognized so far (Recognizing) or for the session (Recognized).
    /// </summary>
    public class SpeechRecognitionResult
    {
        public string Text { get; set; }
    }
}
