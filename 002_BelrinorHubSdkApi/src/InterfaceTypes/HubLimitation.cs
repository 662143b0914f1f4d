/*
 * Storage quota read from JSON in gigabytes, with a byte count derived from it.
 */
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class HubLimitation
    {
        /// <summary>
        /// GB
        /// </summary>
        [JsonProperty("MaxSpace")]
        public int MaxSpace { get; set; }

        /// <summary>
        /// Bytes
        /// </summary>
        public long MaxSpaceByte
        {
            // The cast comes before the shift so that large quotas don't wrap in 32 bits: a value
            // of 5 becomes 5 << 30 = 5368709120 bytes.
            get { return (long)MaxSpace << 30; }
        }
    }
}
