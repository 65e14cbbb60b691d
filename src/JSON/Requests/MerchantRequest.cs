using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Resto.Front.Api.LorraNix.JSON.Requests
{
    /// <summary>
    /// Request body for a merchant payment. Properties marked Required.Always (Id, MerchantId,
    /// StoreId, TransactionDate, Currency, Items, Payments) must be set before serializing.
    /// Newtonsoft throws on a null value there, and on deserializing JSON that lacks the key. Items
    /// and Payments may be empty lists but not null. TerminalId, Latitude, Longitude, Address, Tax
    /// and Metadata are left out of the JSON only when null. An empty TerminalId, a Tax of 0 or a
    /// Latitude of 0 is still written, because no other default is declared for them. StoreName
    /// also carries DefaultValue(""), so an empty name is dropped as well as a null one. Amount is
    /// a plain Int64 with no DefaultValueHandling, so it is always written, including 0.
    /// </summary>
    public class MerchantRequest
    {
        /// <summary>
        /// Unique operation identifier, which is used to avoid duplication of the request. It must be a UUID identifier.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public Guid Id { get; set; }
        /// <summary>
        /// An identifier of merchant operation
        /// </summary>
        [JsonProperty("merchantId", Required = Required.Always)]
        public string MerchantId { get; set; }
        /// <summary>
        /// An identifier of the terminal
        /// </summary>
        [JsonProperty("terminalId",
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalId { get; set; }
        /// <summary>
        /// An identifier corresponding to a particular store, usually used for chains. If you have just one store, use its MerchantId value
        /// </summary>
        [JsonProperty("storeId", Required = Required.Always)]
        public string StoreId { get; set; }
        /// <summary>
        /// Store name
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("storeName",
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore)]
        public string StoreName { get; set; }
        /// <summary>
        /// Merchant latitude. This value defines geographic coordinate north or south of the Equator. Values range from -90 degrees at the South Pole to 90 degrees at the North Pole, with 0 degrees at the Equator.
        /// You can add many digits to this value, however, digits beyond the hundred-thousandth place (.00001) represent technically indistinguishable differences in location.
        /// </summary>
        [JsonProperty("latitude",
           DefaultValueHandling = DefaultValueHandling.Ignore,
           NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Latitude { get; set; }
        /// <summary>
        /// Merchant longitude. This value defines geographic coordinate east or west of the Equator and the Prime Meridian. Values range from -180 degrees to 180 degrees, with 0 degrees at the Prime Meridan. 
        /// You can add many digits to this value, however, values beyond the hundred-thousandth place (.00001) represent technically indistinguishable differences in location.
        /// </summary>
        [JsonProperty("longitude",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Longitude { get; set; }
        /// <summary>
        /// Merchant address structure
        /// </summary>
        [JsonProperty("address",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public Address Address { get; set; }
        /// <summary>
        /// Transaction date format – Simplified ISO-8601. Ex: {{Local Date}}+00:00. Note that the current date of the inquiry is valid. If date matches (+-) 20% of previously operation ID not considered as repeated and not processed
        /// </summary>
        [JsonProperty("transactionDate", Required = Required.Always)]
        public string TransactionDate { get; set; }
        /// <summary>
        ///  The minimum amount to be accepted. Future installments of “Flux payment method” the Merchant should set it to 100 (fraction of the currency) 
        /// </summary>
        [DefaultValue(0)]
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public Int64 Amount { get; set; }
        /// <summary>
        ///  Currency code to specify for transactions already made. Use ISO format 4217. For example, USD, EUR, 978, or 840.
        ///  <see cref="https://en.wikipedia.org/wiki/ISO_4217"/>
        /// </summary>
        [JsonProperty("currency", Required = Required.Always)]
        public string Currency { get; set; }
        /// <summary>
        /// Tax (VAT) to specify for transactions already made 
        /// </summary>
        [JsonProperty("tax",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public Int64? Tax { get; set; }
        /// <summary>
        /// Add some additional data to this request 
        /// </summary>
        [JsonProperty("metadata",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public Metadata Metadata { get; set; }
        /// <summary>
        /// A collection of products meant to be paid
        /// </summary>
        [JsonProperty("items", Required = Required.Always)]
        public List<Item> Items { get; set; }
        /// <summary>
        /// Payment information
        /// </summary>
        [JsonProperty("payments", Required = Required.Always)]
        public List<Payment> Payments { get; set; }
        /// <summary>
        /// Payment Status
        /// </summary>
        [JsonProperty("status",
         NullValueHandling = NullValueHandling.Ignore,
         ItemConverterType = typeof(StringEnumConverter))]
        public EnumMerchantStatus Status { get; set; }
    }
    /// <summary>
    /// Every field declares DefaultValue("") together with DefaultValueHandling.Ignore, so both
    /// null and empty strings are omitted on output. An Address with all fields empty serializes as
    /// {}. When reading, absent fields stay null rather than becoming "".
    /// </summary>
    public class Address
    {
        /// <summary>
        /// Address structure of the merchant. Please, check attached sample – street, locality, region, and postal code details policy, etc.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("streetAddress",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public string StreetAddress { get; set; }
        /// <summary>
        /// Address structure of the merchant. Please, check attached sample – street, locality, region, and postal code details policy, etc.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("region",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public string Region { get; set; }
        /// <summary>
        /// Address structure of the merchant. Please, check attached sample – street, locality, region, and postal code details policy, etc.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("locality",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public string Locality { get; set; }
        /// <summary>
        /// Address structure of the merchant
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("postalCode",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public string PostalCode { get; set; }
        /// <summary>
        /// Use 2-character ISO code. For example, USA or GBR.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("country",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public string Country { get; set; }
        /// <summary>
        /// Sovereign factor
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("sovereign",
         DefaultValueHandling = DefaultValueHandling.Ignore,
         NullValueHandling = NullValueHandling.Ignore)]
        public string Sovereign { get; set; }
    }
}
