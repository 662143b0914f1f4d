/*
 * Join row for nesting collection sets. Both ids are nullable, so either side may be absent.
 */
namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class JoinCollectionSetAndCollectionSet
    {
		public int? ChildCollectionSetId { get; set; }
		public virtual MxAssetCollectionSet ChildCollectionSet { get; set; }

		public int? ParentCollectionSetId { get; set; }
		public virtual MxAssetCollectionSet ParentCollectionSet { get; set; }
    }
}
