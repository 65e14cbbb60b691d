// Stand-in for iikoFront's orders: read from a JSON file, each type implementing the SDK stand-in's interface.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Front
{
    public static class OrderFile
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { Converters = { new InterfaceConverter() } };

        public static T Read<T>(string path) => JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings);

        /// <summary>Reads each SDK interface as its class here; an order item is a compound item when it has a primary component.</summary>
        private sealed class InterfaceConverter : JsonConverter
        {
            private static readonly Dictionary<Type, Type> classes = new Dictionary<Type, Type>
            {
                { typeof(IProduct), typeof(Product) },
                { typeof(IProductCategory), typeof(ProductCategory) },
                { typeof(IOrderModifierItem), typeof(OrderModifierItem) },
                { typeof(IOrderCompoundItemComponent), typeof(OrderCompoundItemComponent) },
                { typeof(IDiscountItem), typeof(DiscountItem) },
                { typeof(IDiscountType), typeof(DiscountType) },
                { typeof(IPaymentItem), typeof(PaymentItem) },
                { typeof(IPaymentType), typeof(PaymentType) },
                { typeof(PaymentItemAdditionalData), typeof(ExternalPaymentItemAdditionalData) },
            };

            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => objectType == typeof(IOrderItem) || classes.ContainsKey(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;
                var json = JObject.Load(reader);
                Type type = objectType != typeof(IOrderItem) ? classes[objectType]
                    : json["primaryComponent"] != null ? typeof(OrderCompoundItem) : typeof(OrderProductItem);
                return json.ToObject(type, serializer);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }

    public sealed class Order : IOrder
    {
        public Guid Id { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime? CloseTime { get; set; }
        public decimal ResultSum { get; set; }
        public Guid LastChangedTerminalId { get; set; }
        public IReadOnlyList<IOrderItem> Items { get; set; } = new IOrderItem[0];
        public IReadOnlyList<IDiscountItem> Discounts { get; set; } = new IDiscountItem[0];
        public IReadOnlyList<IPaymentItem> Payments { get; set; } = new IPaymentItem[0];
    }

    public class OrderEntry : IOrderEntry
    {
        public Guid Id { get; set; }
        public IProduct Product { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
    }

    public sealed class OrderModifierItem : OrderEntry, IOrderModifierItem
    {
        public decimal Amount { get; set; }
    }

    public sealed class OrderProductItem : OrderEntry, IOrderProductItem
    {
        public bool Deleted { get; set; }
        public DeletionMethod? DeletionMethod { get; set; }
        public decimal Amount { get; set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = new IOrderModifierItem[0];
    }

    public sealed class OrderCompoundItemComponent : OrderEntry, IOrderCompoundItemComponent
    {
        public IReadOnlyList<IOrderModifierItem> Modifiers { get; set; } = new IOrderModifierItem[0];
    }

    public sealed class OrderCompoundItem : IOrderCompoundItem
    {
        public bool Deleted { get; set; }
        public DeletionMethod? DeletionMethod { get; set; }
        public IOrderCompoundItemComponent PrimaryComponent { get; set; }
        public IOrderCompoundItemComponent SecondaryComponent { get; set; }
        public IReadOnlyList<IOrderModifierItem> CommonModifiers { get; set; } = new IOrderModifierItem[0];
    }

    public sealed class Product : IProduct
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string MeasuringUnitName { get; set; }
        public IProductCategory Category { get; set; }
    }

    public sealed class ProductCategory : IProductCategory
    {
        public string Name { get; set; }
    }

    public sealed class DiscountItem : IDiscountItem
    {
        public IDiscountType DiscountType { get; set; }
    }

    public sealed class DiscountType : IDiscountType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool Deleted { get; set; }
        public bool IsActive { get; set; }
    }

    public sealed class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }
        public PaymentStatus Status { get; set; }
        public decimal Sum { get; set; }
        public PaymentItemAdditionalData AdditionalData { get; set; }
    }

    public sealed class PaymentType : IPaymentType
    {
        public PaymentTypeKind Kind { get; set; }
    }
}
