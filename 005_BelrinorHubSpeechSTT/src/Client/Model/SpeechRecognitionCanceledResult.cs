namespace Belrinor.Hub.Speech.STT.Client.Model
{
    /// <summary>
    /// Why the hub ended recognition.
    /// </summary>
    public class SpeechRecognitionCanceledResult
    {
        public string Reason { get; set; }
    }
}
