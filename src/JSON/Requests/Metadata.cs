using Newtonsoft.Json;
using System.ComponentModel;

namespace Resto.Front.Api.LorraNix.JSON.Requests
{
    /// <summary>
    /// Optional order references. Each string is left out of the JSON when null but written when
    /// empty, because default values are included and only nulls are ignored.
    /// </summary>
    public class Metadata
    {
        /// <summary>
        /// Id loyalty card of order
        /// </summary>
        [JsonProperty("loyaltyCardId", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string LoyaltyCardId { get; set; }

        /// <summary>
        /// Id pickupCode in some POS-systems
        /// </summary>
        [JsonProperty("pickUpId", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string PickUpId { get; set; }

        /// <summary>
        /// Transaction(Order) code in case of error in POS-system
        /// </summary>
        [JsonProperty("receiptCode", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string ReceiptCode { get; set; }
    }
}
