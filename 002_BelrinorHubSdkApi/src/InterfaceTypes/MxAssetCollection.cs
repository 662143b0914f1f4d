using Belrinor.Hub.Sdk.Api.Helpers;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Sockets;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    /// <summary>
    /// A collection that can be read from Hub data when synced or from a local representation when
    /// not.
    /// </summary>
    public class MxAssetCollection
    {
        private string _name;    // Local name (working area)
        private DateTime _creationDate;
        private DbCollection _mxHubCollectionInfo = null;     // When we're syncd, we use information from the Hub
        private MxAssetCollection _mxLocalCollectionInfo = null;      // When not syncd we use a local representation

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; internal set; }

        internal DbCollection HubCollectionInfo
        {
            get { return _mxHubCollectionInfo; }
            set { _mxHubCollectionInfo = value; }
        }

        /// <summary>
        /// Name resolves from the Hub record when it has a non-empty name, else from the local
        /// representation, else from the stored field.
        /// </summary>
        [Required]
        public string Name {
            get {
                if (_mxHubCollectionInfo == null || string.IsNullOrEmpty(_mxHubCollectionInfo.Name)) // We use local cache of properties
                {
                    if (_mxLocalCollectionInfo == null) // We haven't tried and have no cache, just return db obj
                    {
                        return _name;
                    }
                    else {
                        return _mxLocalCollectionInfo.Name;
                    }
                }
                else // We use properties from Hub
                {
                    return _mxHubCollectionInfo.Name; 
                }
            }
            // The setter writes the field and any local representation but never the Hub record,
            // so a non-empty Hub name still wins on the next read.
            internal set
            {
                _name = value;
                if (_mxLocalCollectionInfo != null)
                {
                    _mxLocalCollectionInfo.Name = value;
                }
            }
        }

        /// <summary>
        /// Unlike Name, CreationDate never reads the Hub record; only the local representation can
        /// override the stored field.
        /// </summary>
        [Required]
        public DateTime CreationDate
        {
            get
            {
                if (_mxLocalCollectionInfo == null) // We haven't tried and have no cache, just return db obj
                {
                    return _creationDate;
                }
                else
                {
                    return _mxLocalCollectionInfo.CreationDate;
                }
            }
            // Writes go to both the field and the local representation so the getter returns the
            // new value either way.
            set
            {
                _creationDate = value;
                if (_mxLocalCollectionInfo != null)
                {
                    _mxLocalCollectionInfo.CreationDate = value;
                }
            }
        }

        [Required]
        [JsonIgnore]
        internal List<JoinLocalFileInfoAndCollection> Assets { get; set; }
        [Required]
        [JsonIgnore]
        internal List<JoinCollectionAndCollectionSet> CollectionSets { get; set; }

        /// <summary>
        /// Hub-side links for this collection; setter is internal so callers only read it.
        /// </summary>
        public ICollection<JoinHubCollection> HubCollections { get; internal set; }
    }
}
