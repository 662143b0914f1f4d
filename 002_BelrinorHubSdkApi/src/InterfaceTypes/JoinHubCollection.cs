/*
 * Records when a given user last synced a given hub collection.
 */
using System;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class JoinHubCollection
    {
        public int HubCollectionId { get; set; }
        public int UserId { get; set; }
        public DateTime LastSyncTime { get; set; }
    }
}
