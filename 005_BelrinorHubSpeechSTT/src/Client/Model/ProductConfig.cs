namespace Belrinor.Hub.Speech.STT.Client.Model
{
    /// <summary>
    /// Version of the product, sent with each start request.
    /// </summary>
    public class ProductConfig
    {
        public string MajorVersion { get; set; }
        public string MinorVersion { get; set; }
        public string PatchVersion { get; set; }
    }
}
