/*
 * Maps one row linking a local file record to a MxAssetCollection, carrying an optional name alias
 * and clip start and end values for that file within the collection.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    internal class JoinLocalFileInfoAndCollection
    {
        /// <summary>
        /// Database-generated identity key; only code inside this assembly can set it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; internal set; }

        public int CollectionId { get; set; }
        public virtual MxAssetCollection Collection { get; set; }
        public int LocalFileInfoId { get; set; }
        public string NameAlias {  get; set; }
        public double ClipStart { get; set; }
        public double ClipEnd { get; set; }
    }
}
