/*
 * Holds a client id and secret for Json.NET. Both start as empty strings. NullValueHandling.Ignore
 * leaves a null field out when writing and skips a JSON null when reading, so a loaded field keeps
 * the empty default.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.LorraNix.Settings
{
    internal class PluginIsolatedSettings
    {
        #region public properties
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ClientId;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ClientSecret;
        #endregion

        #region constructors
        public PluginIsolatedSettings()
        {
            ClientId = string.Empty;
            ClientSecret = string.Empty;
        }

        /// <summary>
        /// A null argument throws NullReferenceException at the first field copy.
        /// </summary>
        public PluginIsolatedSettings(PluginIsolatedSettings pluginIsolatedSettings) : this()
        {
            ClientId = pluginIsolatedSettings.ClientId;
            ClientSecret = pluginIsolatedSettings.ClientSecret;
        }
        #endregion
    }
}
