/*
 * Entry placing a content item in a collection under an alias, with a clip start and end.
 */
namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class JoinContentAndCollection
    {
        public int DbContentId { get; set; }
        public string NameAlias { get; set; }
        public double ClipStart { get; set; }
        public double ClipEnd { get; set; }
    }
}
