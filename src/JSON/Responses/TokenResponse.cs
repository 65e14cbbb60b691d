using Newtonsoft.Json;
using System.ComponentModel;

namespace Resto.Front.Api.LorraNix.JSON.Responses
{
    /// <summary>
    /// No DefaultValueHandling is set, so these DefaultValue attributes are not applied when
    /// reading. A missing token_type stays null and a missing expires_in stays 0.
    /// </summary>
    class TokenResponse
    {
        /// <summary>
        /// Access token
        /// </summary>
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }
        /// <summary>
        /// Access token type 
        /// </summary>
        [DefaultValue("bearer")]
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        /// <summary>
        /// Indicates when the current access_token expires 
        /// </summary>
        [DefaultValue(3600)]
        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
    }
}
