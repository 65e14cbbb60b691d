/*
 * Holds card authorization details as a JSON object. Each property maps to the camel-case name in
 * its JsonProperty attribute, and every value, including Bin and LastFour, stays a string.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.LorraNix.JSON
{
    public class AuthData
    {
        /// <summary>
        /// AuthCode
        /// </summary>
        [JsonProperty("authCode")]
        public string AuthCode { get; set; }
        /// <summary>
        /// bin
        /// </summary>
        [JsonProperty("bin")]
        public string Bin { get; set; }
        /// <summary>
        /// lastFour
        /// </summary>
        [JsonProperty("lastFour")]
        public string LastFour { get; set; }
        [JsonProperty("scheme")]
        public string Scheme { get; set; }
        [JsonProperty("method")]
        public string Method { get; set; }
    }
}
