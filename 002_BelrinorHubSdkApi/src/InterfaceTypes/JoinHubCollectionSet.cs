/*
 * Records the time a given user last synced a given hub collection set.
 */
using System;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class JoinHubCollectionSet
    {
        public int HubCollectionSetId { get; set; }
        public int UserId { get; set; }
        public DateTime LastSyncTime { get; set; }
    }
}
