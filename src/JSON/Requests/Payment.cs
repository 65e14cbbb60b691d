/*
 * Models one payment entry of a JSON request and the optional card details behind it. The type is
 * required and goes out as its enum name. The amount is a whole number of minor units, while card,
 * method and timestamp are optional.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.LorraNix.JSON.Requests
{
    public class Payment
    {
        /// <summary>
        /// Required.Always: a Payment cannot be written or read without a type, and the enum's own
        /// StringEnumConverter writes it as a name such as "CASH".
        /// </summary>
        [JsonProperty("type", Required = Required.Always, ItemConverterType = typeof(StringEnumConverter))]
        public EnumMerchantPaymentType Type { get; set; }
        /// <summary>
        /// Count of money or current currency in minor units (copecks)
        /// </summary>
        [JsonProperty("amount"), DefaultValue(0)]
        public long Amount { get; set; }
        /// <summary>
        /// The whole card object is omitted from the output when null.
        /// </summary>
        [JsonProperty("card", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public Card Card { get; set; }
        /// <summary>
        /// Method is written even when empty; only a null method is left out.
        /// </summary>
        [JsonProperty("method", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Method { get; set; }
        [JsonProperty("timestamp", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public string Timestamp { get; set; }
    }

    public class Card
    {
        [JsonProperty("bin", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Bin { get; set; }
        [JsonProperty("lastFour", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string LastFour { get; set; }
        [JsonProperty("authCode", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string AuthCode { get; set; }
        [JsonProperty("scheme", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Scheme { get; set; }
    }
}
