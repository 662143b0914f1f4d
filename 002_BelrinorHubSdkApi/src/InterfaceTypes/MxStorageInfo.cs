/*
 * Holds per-category storage figures, plus three small limit types whose values are read from JSON
 * under fixed property names.
 */
using Belrinor.Hub.Sdk.Api.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class MxStorageInfo
    {
        /// <summary>
        /// Totals are nullable while used values are not, so a category can hold usage with no
        /// total. The dictionaries are created once and exposed read-only, so only their contents
        /// change.
        /// </summary>
        public Dictionary<CategoryType, long?> totalSpace { get; } = new Dictionary<CategoryType, long?>();
        public Dictionary<CategoryType, long> usedSpace { get; } = new Dictionary<CategoryType, long>();
        public Dictionary<CategoryType, long?> totalCount { get; } = new Dictionary<CategoryType, long?>();
        public Dictionary<CategoryType, long> usedCount { get; } = new Dictionary<CategoryType, long>();
    }

    public class StockLimitation
    {
        /// <summary>
        /// JsonProperty pins the JSON key, so renaming the C# property leaves the wire name
        /// unchanged.
        /// </summary>
        [JsonProperty("MaxDownload")]
        public int MaxDownload { get; set; }
        [JsonProperty("MaxResolution")]
        public int MaxResolution { get; set; }
    }

    public class TTSLimitation
    {
        [JsonProperty("MaxCharacter")]
        public int MaxCharacter { get; set; }
    }

    public class STTLimitation
    {
        [JsonProperty("MaxSecond")]
        public int MaxSecond { get; set; }
    }
}
