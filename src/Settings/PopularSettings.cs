using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using Resto.Front.Api.LorraNix.Resource;


namespace Resto.Front.Api.LorraNix.Settings
{
    /// <summary>
    /// Plain-JSON merchant settings, stored by PopularSettingsFactory. Newtonsoft builds the object
    /// through the parameterless constructor and then overwrites only the fields present.
    /// NullValueHandling.Ignore also skips null values when reading. A field that is absent or null
    /// in the file therefore keeps its constructor value, for example TimeOut 15 or Currency "GBP".
    /// The DefaultValue attributes have no effect without a DefaultValueHandling setting, so the
    /// real defaults are the constructor values. NullValueHandling has no effect on the bool and
    /// int fields, which are always written.
    /// </summary>
    internal class PopularSettings
    {
        #region public properties
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string MerchantId;

        /// <summary>
        /// /v1.5/terminals/{terminalId}/payments
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalId;

        /// <summary>
        /// /v1.5/terminals/stores/{storeId}/payments
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string StoreId;

        /// <summary>
        /// /v1.5/terminals/stores/{storeName}/payments
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string StoreName;

        /// <summary> 
        /// Merchant latitude. This value defines geographic coordinate north or south of the Equator.
        /// Values range from -90 degrees at the South Pole to 90 degrees at the North Pole, with 0 degrees at the Equator.
        /// You can add many digits to this value, however, digits beyond the hundred-thousandth place (.00001) represent technically indistinguishable differences in location.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Latitude;

        /// <summary>
        /// Merchant longitude. This value defines geographic coordinate east or west of the Equator and the Prime Meridian.
        ///  Values range from -180 degrees to 180 degrees, with 0 degrees at the Prime Meridan.
        ///  You can add many digits to this value, however, values beyond the hundred-thousandth place (.00001) represent technically indistinguishable differences in location.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Longitude;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string StreetAddress;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Region;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Locality;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PostalCode;

        /// <summary>
        /// Use 2-character ISO code. For example, USA or GBR.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Country;

        /// <summary>
        /// Currency code to specify for transactions already made.
        /// Use ISO format 4217. For example, USD, EUR, 978, or 840.
        /// https://en.wikipedia.org/wiki/ISO_4217
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("GBP")]
        public string Currency;

        /// <summary>
        /// Debug mode means that the plugin will put any messages and notifications into the log file, otherwise these messages would be displayed to the user on the screen
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool DebugMode;

        /// <summary>
        /// Variable for connection with Plugin settings Merchant
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(15)]
        public int TimeOut;

        /// <summary>
        /// Variable for identify the tested host or production 
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool TestHost;

        /// <summary>
        /// Base address of the NormeRo live host
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LiveHostUrl;

        /// <summary>
        /// Base address of the NormeRo test host
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TestHostUrl;
        #endregion

        #region constructors
        /// <summary>
        /// These assignments are the effective defaults for every settings file. Keep them in step
        /// with any field added above.
        /// </summary>
        public PopularSettings()
        {
            TestHost = false;
            MerchantId = string.Empty;
            TerminalId = string.Empty;
            StoreId = string.Empty;
            StoreName = string.Empty;
            Latitude = null;
            Longitude = null;
            StreetAddress = string.Empty;
            Region = string.Empty;
            Locality = string.Empty;
            PostalCode = string.Empty;
            Country = "UK";
            Currency = "GBP";
            DebugMode = false;
            TimeOut = 15;
            LiveHostUrl = string.Empty;
            TestHostUrl = string.Empty;
        }

        /// <summary>
        /// Chaining to this() means a field added later but not copied here silently keeps its
        /// default instead of the source value. Passing null throws NullReferenceException.
        /// </summary>
        public PopularSettings(PopularSettings popularSettings) : this()
        {
            TestHost = popularSettings.TestHost;
            MerchantId = popularSettings.MerchantId;
            TerminalId = popularSettings.TerminalId;
            StoreId = popularSettings.StoreId;
            StoreName = popularSettings.StoreName;
            Latitude = popularSettings.Latitude;
            Longitude = popularSettings.Longitude;
            StreetAddress = popularSettings.StreetAddress;
            Region = popularSettings.Region;
            Locality = popularSettings.Locality;
            PostalCode = popularSettings.PostalCode;
            Country = popularSettings.Country;
            Currency = popularSettings.Currency;
            DebugMode = popularSettings.DebugMode;
            TimeOut = popularSettings.TimeOut;
            LiveHostUrl = popularSettings.LiveHostUrl;
            TestHostUrl = popularSettings.TestHostUrl;
        }
        #endregion
    }
}
