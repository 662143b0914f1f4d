/*
 * Pairs a keyword id with its nested keyword object.
 */
namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class HubKeywords
    {
        public int DbKeywordId { get; set; }
        public HubKeyword DbKeyword { get; set; }
    }
}
