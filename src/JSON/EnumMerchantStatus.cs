/*
 * Settlement states, serialized by name such as "PENDING" rather than number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.LorraNix.JSON
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EnumMerchantStatus
    {
        SETTLED,
        PENDING
    }
}
