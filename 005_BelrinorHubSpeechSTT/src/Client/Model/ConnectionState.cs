namespace Belrinor.Hub.Speech.STT.Client.Model
{
    /// <summary>
    /// State of the connection to the speech hub.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Reconnecting
    }
}
