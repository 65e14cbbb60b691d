/*
 * Models the sale line items of a JSON request, with optional nested product, attribute, food,
 * clothing and return details, and builds one from point-of-sale figures. ProductToItem turns
 * decimal amounts into whole minor units by multiplying by 100, and negates every amount when an
 * original transaction id marks the line as a reversal. Any gap between price times quantity and
 * the total becomes a single child modification line. That child comes from a recursive call that
 * stops after one level, because the child's own price times quantity matches its total. Optional
 * members are left out of the output when null, while empty strings are still written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Resto.Front.Api.LorraNix.JSON.Requests
{
    public class Item
    {
        /// <summary>
        /// Sku, description and category are Required.Always: Json.NET rejects a null value for
        /// them when writing, and a missing or null value when reading.
        /// </summary>
        [JsonProperty("sku", Required = Required.Always)]
        public string Sku { get; set; }
        [JsonProperty("description", Required = Required.Always)]
        public string Description { get; set; }
        [JsonProperty("category", Required = Required.Always)]
        public string Category { get; set; }
        [JsonProperty("unit", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Unit { get; set; }

        /// <summary>
        /// Takes the Guid passed to ProductToItem; each discount or surcharge child line gets a
        /// fresh Guid.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Id { get; set; }
        /// <summary>
        /// Quantity stays a decimal and is not scaled, so a fractional amount such as 0.5 passes
        /// through as is, unlike the money fields.
        /// </summary>
        [JsonProperty("quantity", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Quantity { get; set; }
        /// <summary>
        /// Unit price in minor units; it is omitted from the output when null, which happens when
        /// ProductToItem gets no quantity or no total.
        /// </summary>
        [JsonProperty("price", NullValueHandling = NullValueHandling.Ignore)]
        public long? Price { get; set; }
        [JsonProperty("tax", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public long? Tax { get; set; }
        /// <summary>
        /// TotalAmount is a plain long, so it is always written, as 0 when unset.
        /// </summary>
        [JsonProperty("totalAmount", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public long TotalAmount { get; set; }
        [JsonProperty("totalTaxAmount", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public long? TotalTaxAmount { get; set; }
        [JsonProperty("product", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public Product Product { get; set; }
        /// <summary>
        /// Child lines for discounts or surcharges; ProductToItem fills at most one entry.
        /// </summary>
        [JsonProperty("modifications", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<Item> Modifications { get; set; }
        [JsonProperty("tags", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Tags { get; set; }
        [JsonProperty("attributes", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public Attributes Attributes { get; set; }
        /// <summary>
        /// Set only for reversals, where it carries the original transaction id.
        /// </summary>
        [JsonProperty("return", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public Return Return { get; set; }

        /// <summary>
        /// Builds one line item from amounts in major units. The price argument is used only to
        /// detect a discount or surcharge, while the item's own Price is derived from total divided
        /// by qty.
        /// </summary>
        public static Item ProductToItem(Guid id, 
                                        string name,
                                        string category,
                                        decimal? price,
                                        decimal? total,
                                        decimal? qty,
                                        decimal? vatRate,
                                        string sku,
                                        string unit,
                                        Guid? originalTransactionId = null)
        {
            // Scale factor to minor units, negative for reversals: total 250.50 gives TotalAmount
            // 25050, or -25050 when originalTransactionId is set.
            long stornoCoeff = originalTransactionId != null ? -100 : 100;
            // These three unit names are replaced by an empty string, which is still written as
            // "unit": ""; a null unit stays null and is omitted.
            if (unit == "pors" || unit == "serv" || unit == "порц")
            {
                unit = string.Empty;
            }
            // Tax is the VAT share already inside the gross total, total × rate / (100 + rate),
            // rounded to two decimals with banker's rounding before scaling: total 120 at rate 20
            // gives 20.00, so TotalTaxAmount is 2000. A null total or rate counts as 0, and the
            // casts to long drop any fraction toward zero.
            Item productItem = new Item
            {
                Id = id.ToString(),
                Description = name,
                Category = category,
                Sku = sku,
                Quantity = qty,
                Unit = unit,
                TotalAmount = (long)(stornoCoeff * (total ?? 0M)),
                TotalTaxAmount = (long)(stornoCoeff * Math.Round((total ?? 0m) * (vatRate ?? 0m) / (100 + (vatRate ?? 0m)), 2, MidpointRounding.ToEven)),
            };
            // Per-unit figures need both qty and total; otherwise Price and Tax stay null and are
            // left out of the output.
            if (qty != null && total != null)
            {
                // Unit price is total over qty, not the price argument: 100 × 10 / 3 gives 333.33,
                // truncated to 333. A qty of 0 makes the decimal division throw
                // DivideByZeroException.
                productItem.Price = (long?)(stornoCoeff * total / qty);
                // Per-unit VAT share, rounded before scaling: total 30, qty 3, rate 20 gives 10 ×
                // 20 / 120 = 1.666…, rounded to 1.67, so Tax is 167.
                decimal tax = Math.Round((total ?? 0m) / (qty ?? 0m) * (vatRate ?? 0m) / (100 + (vatRate ?? 0m)), 2, MidpointRounding.ToEven);
                productItem.Tax = (long)(stornoCoeff * tax);
            }
            //Скидки или наценки
            if (price * qty != total)
            {
                // The comparison above uses lifted nullable operators, so a null price or qty with
                // a non-null total counts as a mismatch; the delta then falls back to 0 and is
                // labelled Surcharge. Example: price 10, qty 2, total 18 gives a delta of -2, a
                // Discount.
                decimal sumDelta = total - price * qty ?? 0;
                string sumDeltaText = sumDelta < 0 ? "Discount" : "Surcharge";
                // The child carries the delta as both price and total, with qty 1 and rate 0, so
                // its own price × qty equals its total and the recursion ends there. With a delta
                // of -2 it gets TotalAmount -200, Price -200 and Tax 0. It inherits
                // originalTransactionId, so on a reversal it is negated and marked as a return
                // too.
                productItem.Modifications = new List<Item>
                {
                    ProductToItem(Guid.NewGuid(),
                                sumDeltaText,
                                sumDeltaText,
                                (total - price * qty),
                                (total - price * qty),
                                1m,
                                0m,
                                string.Empty,
                                string.Empty,
                                originalTransactionId)
                };
            }
            //Стронирование
            if (originalTransactionId != null)
            {
                // Guid.ToString writes the original transaction id in its default hyphenated form.
                productItem.Return = new Return { OriginalTransactionId = originalTransactionId.ToString() };
            }
            return productItem;
        }
    }

    public class Attributes
    {
        [JsonProperty("colour", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Colour { get; set; }
        [JsonProperty("size", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Size { get; set; }
        [JsonProperty("food", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public Food Food { get; set; }
        [JsonProperty("clothing", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public Clothing Clothing { get; set; }
    }

    public class Clothing
    {
        [JsonProperty("materials", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Materials { get; set; }
        [JsonProperty("careInstructions", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<string> CareInstructions { get; set; }
    }

    public class Food
    {
        [JsonProperty("ingredients", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Ingredients { get; set; }
        [JsonProperty("storage", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Storage { get; set; }
        [JsonProperty("nutrition", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public List<Nutrition> Nutrition { get; set; }
        [JsonProperty("allergens", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public Allergens Allergens { get; set; }
        /// <summary>
        /// BestBefore and UseBy are non-nullable, so they are always written, as the default
        /// DateTimeOffset when never set.
        /// </summary>
        [JsonProperty("bestBefore", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset BestBefore { get; set; }
        [JsonProperty("useBy", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset UseBy { get; set; }

    }

    public class Allergens
    {
        [JsonProperty("contains", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Contains { get; set; }
        [JsonProperty("mayContain", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<string> MayContain { get; set; }
        [JsonProperty("freeFrom", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public List<string> FreeFrom { get; set; }
    }

    public class Nutrition
    {
        /// <summary>
        /// Serving is Required.Always, so every nutrition entry must carry it; the DefaultValue of
        /// "" does not relax that.
        /// </summary>
        [JsonProperty("serving", Required = Required.Always), DefaultValue("")]
        public string Serving { get; set; }
        /// <summary>
        /// IsComparable is a bool and so is always written, false by default.
        /// </summary>
        [JsonProperty("isComparable", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsComparable { get; set; }
        [JsonProperty("energy", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Energy { get; set; }
        [JsonProperty("calories", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Calories { get; set; }
        [JsonProperty("fat", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Fat { get; set; }
        [JsonProperty("saturatedFat", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string SaturatedFat { get; set; }
        [JsonProperty("transFat", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string TransFat { get; set; }
        [JsonProperty("unsaturatedFat", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string UnsaturatedFat { get; set; }
        [JsonProperty("fibre", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Fibre { get; set; }
        [JsonProperty("protein", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore)]
        public string Protein { get; set; }
        [JsonProperty("sodium", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Sodium { get; set; }
        [JsonProperty("sugar", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Sugar { get; set; }
        [JsonProperty("carbohydrate", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Carbohydrate { get; set; }
        [JsonProperty("cholesterol", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Cholesterol { get; set; }
    }

    public class Product
    {
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Id { get; set; }
        [JsonProperty("brand", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Brand { get; set; }
        [JsonProperty("model", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Model { get; set; }
    }

    /// <summary>
    /// Optional reversal details; ProductToItem sets only OriginalTransactionId.
    /// </summary>
    public class Return
    {
        [JsonProperty("reason", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string Reason { get; set; }
        [JsonProperty("originalTransactionId", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string OriginalTransactionId { get; set; }
        [JsonProperty("originalItemId", DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Ignore), DefaultValue("")]
        public string OriginalItemId { get; set; }
    }
}
