/*
 * Plain data holder pairing a collection id with a display alias and a clip range.
 */
namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class HubCollection
    {
        public int DbCollectionId { get; set; }
        public string NameAlias { get; set; }
        public double ClipStart { get; set; }
        public double ClipEnd { get; set; }
    }
}
