// Stand-in for iiko's Front API SDK: the order, payment, product, terminal and restaurant types that the plugin reads; iikoFront fills them.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Data.Common
{
    public sealed class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminal
    {
        Guid Id { get; }
    }

    public interface IPointOfSale
    {
        Guid Id { get; }
    }

    public interface IRestaurant
    {
        string Name { get; }
        string Address { get; }
        string CrmId { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        string Name { get; }
        string Number { get; }
        string MeasuringUnitName { get; }
        IProductCategory Category { get; }
    }

    public interface IProductCategory
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    using Resto.Front.Api.Data.Assortment;

    public enum OrderStatus
    {
        New,
        Closed,
        Deleted,
    }

    public enum DeletionMethod
    {
        WithWriteoff,
        WithoutWriteoff,
    }

    public enum PaymentStatus
    {
        New,
        Confirmed,
        Refunded,
    }

    public interface IOrder
    {
        Guid Id { get; }
        OrderStatus Status { get; }
        DateTime? CloseTime { get; }
        decimal ResultSum { get; }
        Guid LastChangedTerminalId { get; }
        IReadOnlyList<IOrderItem> Items { get; }
        IReadOnlyList<IDiscountItem> Discounts { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IOrderItem
    {
        bool Deleted { get; }
        DeletionMethod? DeletionMethod { get; }
    }

    /// <summary>A priced line of an order: a product, one of its modifiers, or a compound item's component.</summary>
    public interface IOrderEntry
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
    }

    public interface IOrderModifierItem : IOrderEntry
    {
        decimal Amount { get; }
    }

    public interface IOrderProductItem : IOrderItem, IOrderEntry
    {
        decimal Amount { get; }
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderCompoundItemComponent : IOrderEntry
    {
        IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }

    public interface IOrderCompoundItem : IOrderItem
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    public interface IDiscountItem
    {
        IDiscountType DiscountType { get; }
    }

    public interface IDiscountType
    {
        Guid Id { get; }
        string Name { get; }
        bool Deleted { get; }
        bool IsActive { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        PaymentStatus Status { get; }
        decimal Sum { get; }
        PaymentItemAdditionalData AdditionalData { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind
    {
        Cash,
        Card,
        External,
        Voucher,
    }

    public interface IPaymentType
    {
        PaymentTypeKind Kind { get; }
    }

    public abstract class PaymentItemAdditionalData
    {
    }

    public sealed class ExternalPaymentItemAdditionalData : PaymentItemAdditionalData
    {
        public string CustomData { get; set; }
    }
}
