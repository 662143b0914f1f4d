/*
 * Join row tagging a collection with a keyword. Either of the nullable ids may be missing.
 */
namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class JoinKeywordAndCollection
    {
		public int? KeywordId { get; set; }
		public virtual MxKeyword Keyword { get; set; }

		public int? CollectionId { get; set; }
		public virtual MxAssetCollection Collection { get; set; }
    }
}
