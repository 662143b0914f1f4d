/*
 * Join row linking one collection to one collection set, carrying both ids and both navigation
 * objects.
 */
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class JoinCollectionAndCollectionSet
    {
		/// <summary>
		/// The JSON names DbCollectionId and DbCollectionSetId map onto these id properties.
		/// </summary>
		[JsonProperty(PropertyName="DbCollectionId")]
		public int CollectionId { get; set; }
		public virtual MxAssetCollection Collection { get; set; }

		[JsonProperty(PropertyName="DbCollectionSetId")]
		public int CollectionSetId { get; set; }
		public virtual MxAssetCollectionSet CollectionSet { get; set; }
    }
}
