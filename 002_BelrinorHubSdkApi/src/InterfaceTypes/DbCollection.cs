/*
 * Data shape for a stored collection with its timestamps and the join lists linking it to content
 * items, collection sets and keywords. Owner is left out of JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class DbCollection
    {
        public int Id { get; set; }
        public string Name { get; set; }

        [JsonIgnore]
        public MxHubUser Owner { get; set; }

        public DateTime CreatedDatetimeUTC { get; set; }
        public DateTime LastChangeDatetimeUTC { get; set; }
        public List<JoinContentAndCollection> Content {get;set;}
		public List<JoinCollectionAndCollectionSet> CollectionSets {get;set;}
		public List<JoinKeywordAndCollection> Keywords {get;set;}
    }
}
