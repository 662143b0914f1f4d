/*
 * Maps a named, dated group of collections to database rows, with join lists to its collections,
 * keywords, child and parent sets, and hub collection sets. Collections and Keywords are marked
 * JsonIgnore and the other join lists are internal, so Newtonsoft serializes only Id, Name,
 * CreationDate and HubCollectionSets.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class MxAssetCollectionSet
    {
        public MxAssetCollectionSet()
        {
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public DateTime CreationDate { get; set; }

        [Required]
        [JsonIgnore]
        internal List<JoinCollectionAndCollectionSet> Collections { get; set; }
        [Required]
        [JsonIgnore]
        public virtual List<JoinKeywordAndCollection> Keywords { get; set; }
        /// <summary>
        /// Child and parent links share one join type, with one list for each direction of the
        /// relation.
        /// </summary>
        internal List<JoinCollectionSetAndCollectionSet> ChildCollectionSets { get; set; }
        internal List<JoinCollectionSetAndCollectionSet> ParentCollectionSets { get; set; }
        public ICollection<JoinHubCollectionSet> HubCollectionSets { get; internal set; }
    }
}
