/*
 * Bundles subscription limits by service, read from the JSON sections named Stock, TTS, STT and
 * Hub.
 */
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class Limitation
    {
        /// <summary>
        /// Every section is created up front, so a JSON body that lacks a section still leaves that
        /// property non-null for callers.
        /// </summary>
        public Limitation()
        {
            TTS = new TTSLimitation();
            Stock = new StockLimitation();
            Hub = new HubLimitation();
            STT = new STTLimitation();
        }

        public string SubscriptionName { get; set; }

        [JsonProperty("Stock")]
        public StockLimitation Stock { get; set; }

        /// <summary>
        /// Text-to-speech limitation 
        /// </summary>
        [JsonProperty("TTS")]
        public TTSLimitation TTS { get; set; }
        /// <summary>
        /// Speech-to-text limitation
        /// </summary>
        [JsonProperty("STT")]
        public STTLimitation STT { get; set; }

        [JsonProperty("Hub")]
        public HubLimitation Hub { get; set; }
    }
}
