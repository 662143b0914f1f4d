/*
 * Data shape for a collection set holding its collections, plus join rows to child and parent sets
 * so that sets can nest inside one another.
 */
using System;
using System.Collections.Generic;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class DbCollectionSet
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public DateTime CreatedDatetimeUTC { get; set; }
        public DateTime LastChangeDatetimeUTC { get; set; }
        public List<JoinCollectionAndCollectionSet> Collections {get;set;}
		public List<JoinCollectionSetAndCollectionSet> ChildCollectionSets {get;set;}
		public List<JoinCollectionSetAndCollectionSet> ParentCollectionSets {get;set;}
    }
}
