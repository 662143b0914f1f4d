/*
 * Maps a named keyword to a database row with a generated identity key, a creation date and join
 * rows linking it to collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class MxKeyword
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; internal set; }
        [Required]
        public string Name { get; set; }
        public DateTime CreationDate { get; set; } 

        public List<JoinKeywordAndCollection> Collections { get; set; }
    }
}
