/*
 * Sends reversal transactions for deleted or storned orders and turns an order's payments into
 * merchant Payment entries. DoOrderDeletedOrStorned follows the same steps as the closed-order
 * flow, but it negates amount and tax and uses the order id as the request Id. It also tags each
 * line with the last transaction id looked up for the order and lists modifiers as separate lines
 * instead of nesting them. DoMerchantPayments serves both flows: its refund flag picks which
 * payment status is reported and the sign of every amount. DoMerchantDiscount maps active discount
 * types to zero-priced items.
 */
using Newtonsoft.Json;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.LorraNix.JSON;
using Resto.Front.Api.LorraNix.JSON.Requests;
using Resto.Front.Api.LorraNix.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using Item = Resto.Front.Api.LorraNix.JSON.Requests.Item;

namespace Resto.Front.Api.LorraNix
{
    internal sealed partial class OrderStatusChangeNotifier
    {
        /// <summary>
        /// Shared by OnOrderDeleting and OnOrderStorned, where action only labels the log lines.
        /// Unlike OnOrderClosed, it proceeds on any External or Card payment without looking at
        /// auth data.
        /// </summary>
        private void DoOrderDeletedOrStorned(IOrder order, string action)
        {
            PluginHelpers.LogDebug(action + " started.");
            PluginHelpers.WriteLog(order);

            var e_payments = order.Payments.Where(e => e.Type.Kind.Equals(Data.Payments.PaymentTypeKind.External) || e.Type.Kind.Equals(Data.Payments.PaymentTypeKind.Card));
            if (!e_payments.Any())
            {
                PluginContext.Log.Warn($"{action} {order.Id}  haven't external payments.");
                return;
            }
            PluginContext.Log.Info($"{action} {order.Id}  have {order.Payments.Where(e => e.Type.Kind.Equals(Data.Payments.PaymentTypeKind.Card) || e.Type.Kind.Equals(Data.Payments.PaymentTypeKind.External)).Count()} external payments.");
            // The value returned by PluginHelpers.FluxOrders.GetLastFluxId for this order is
            // passed as originalTransactionId on every line below.
            var originalTransactionId = PluginHelpers.FluxOrders.GetLastFluxId(order.Id);
            // The request Id is the order id itself, not a new transaction id. Status stays
            // SETTLED as in a sale, and the reversal is expressed only through negative amounts.
            var merchantRequest = new MerchantRequest()
            {
                Id = order.Id,
                Latitude = PluginHelpers.MerchantSettings.Latitude,
                Longitude = PluginHelpers.MerchantSettings.Longitude,
                MerchantId = PluginHelpers.MerchantSettings.MerchantId,
                Status = EnumMerchantStatus.SETTLED,
                StoreId = PluginHelpers.MerchantSettings.StoreId,
                StoreName = PluginHelpers.MerchantSettings.StoreName,
                TerminalId = terminal.Id.ToString(),
            };
            // The timestamp follows the same rule as the sale: close time or now, plus two
            // seconds, in UTC.
            merchantRequest.TransactionDate = ((order.CloseTime ?? DateTime.Now).AddSeconds(2)).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.FFZ");
            // The amount is negated and in hundredths. The cast truncates toward zero, so a
            // ResultSum of 12.345 gives -1234.
            merchantRequest.Amount = (long)(-100 * order.ResultSum);
            merchantRequest.Tax = 0;
            merchantRequest.Currency = PluginHelpers.MerchantSettings.Currency;
            merchantRequest.Address = new Address()
            {
                Country = PluginHelpers.MerchantSettings.Country,
                Locality = PluginHelpers.MerchantSettings.Locality,
                PostalCode = PluginHelpers.MerchantSettings.PostalCode,
                Region = PluginHelpers.MerchantSettings.Region,
                StreetAddress = PluginHelpers.MerchantSettings.StreetAddress
            };
            merchantRequest.Items = new List<Item>();

            PluginHelpers.LogDebug(action + ". Fulfill products.");
            foreach (var orderItem in order.Items)
            {
                // Deleted items are skipped here, and for compounds the Deleted flag is checked
                // again in the type pattern below.
                if (orderItem.Deleted)
                    continue;
                if (orderItem is IOrderProductItem product)
                {
                    // Positional arguments follow ProductToItem's order: id, name, category,
                    // price, total, quantity, VAT rate, SKU, unit, original transaction id.
                    merchantRequest.Items.Add(Item.ProductToItem(
                            product.Id,
                            product.Product.Name,
                            product.Product.Category?.Name ?? String.Empty,
                            product.Price,
                            product.ResultSum,
                            product.Amount,
                            product.TaxPercent ?? 0,
                            product.Product.Number,
                            product.Product.MeasuringUnitName,
                            originalTransactionId
                        )
                    );
                    // Modifiers become separate top-level lines placed right after their product,
                    // not entries under Modifications as in the sale.
                    if (product.AssignedModifiers.Any())
                    {
                        foreach (var modifier in product.AssignedModifiers)
                        {
                            merchantRequest.Items.Add(Item.ProductToItem(
                                    modifier.Id,
                                modifier.Product.Name,
                                    modifier.Product.Category?.Name ?? String.Empty,
                                    modifier.Price,
                                    modifier.ResultSum,
                                    modifier.Amount,
                                    modifier.TaxPercent ?? 0,
                                    modifier.Product.Number,
                                    modifier.Product.MeasuringUnitName,
                                    originalTransactionId
                            ));
                            // The tax added is the negated, rounded line tax. For example,
                            // ResultSum 10.25 at 10% gives 1.025, which rounds half-to-even to
                            // 1.02 and is added as -102.
                            merchantRequest.Tax += (long)(-100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                        }
                    }
                    merchantRequest.Tax += (long)(-100 * Math.Round(product.ResultSum * (product.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                }
                else if (orderItem is IOrderCompoundItem compound && !compound.Deleted)
                {
                    // Quantity is 0.5 per component when a secondary component exists and 1 for a
                    // lone primary, as in the sale.
                    decimal multiplicator = compound.SecondaryComponent == null ? 1.0m : 0.5m;
                    if (compound.PrimaryComponent != null)
                    {
                        var primaryComponent = compound.PrimaryComponent;
                        merchantRequest.Items.Add(Item.ProductToItem(
                                primaryComponent.Id,
                            primaryComponent.Product.Name,
                                primaryComponent.Product.Category?.Name ?? String.Empty,
                                primaryComponent.Price,
                                primaryComponent.ResultSum,
                                multiplicator,
                                primaryComponent.TaxPercent ?? 0,
                                primaryComponent.Product.Number,
                                primaryComponent.Product.MeasuringUnitName,
                                originalTransactionId
                        ));

                        if (primaryComponent.Modifiers.Any())
                        {
                            foreach (var modifier in primaryComponent.Modifiers)
                            {
                                merchantRequest.Items.Add(Item.ProductToItem(
                                        modifier.Id,
                                    modifier.Product.Name,
                                        modifier.Product.Category?.Name ?? String.Empty,
                                        modifier.Price,
                                        modifier.ResultSum,
                                        modifier.Amount,
                                        modifier.TaxPercent ?? 0,
                                        modifier.Product.Number,
                                        modifier.Product.MeasuringUnitName,
                                        originalTransactionId
                                ));
                                merchantRequest.Tax += (long)(-100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                            }
                        }
                        // Common modifiers follow the primary component's own modifiers, and they
                        // are emitted only when a primary component exists.
                        if (compound.CommonModifiers.Any())
                        {
                            foreach (var modifier in compound.CommonModifiers)
                            {
                                merchantRequest.Items.Add(Item.ProductToItem(
                                        modifier.Id,
                                    modifier.Product.Name,
                                        modifier.Product.Category?.Name ?? String.Empty,
                                        modifier.Price,
                                        modifier.ResultSum,
                                        modifier.Amount,
                                        modifier.TaxPercent ?? 0,
                                        modifier.Product.Number,
                                        modifier.Product.MeasuringUnitName,
                                        originalTransactionId
                                ));
                                merchantRequest.Tax += (long)(-100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                            }
                        }
                        merchantRequest.Tax += (long)(-100 * Math.Round(primaryComponent.ResultSum * (primaryComponent.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                    }
                    if (compound.SecondaryComponent != null)
                    {
                        var secondaryComponent = compound.SecondaryComponent;
                        merchantRequest.Items.Add(Item.ProductToItem(
                                secondaryComponent.Id,
                            secondaryComponent.Product.Name,
                                secondaryComponent.Product.Category?.Name ?? String.Empty,
                                secondaryComponent.Price,
                                secondaryComponent.ResultSum,
                                multiplicator,
                                secondaryComponent.TaxPercent ?? 0,
                                secondaryComponent.Product.Number,
                                secondaryComponent.Product.MeasuringUnitName,
                                originalTransactionId
                        ));
                        if (secondaryComponent.Modifiers.Any())
                        {
                            foreach (var modifier in secondaryComponent.Modifiers)
                            {
                                merchantRequest.Items.Add(Item.ProductToItem(
                                        modifier.Id,
                                    modifier.Product.Name,
                                        modifier.Product.Category?.Name ?? String.Empty,
                                        modifier.Price,
                                        modifier.ResultSum,
                                        modifier.Amount,
                                        modifier.TaxPercent ?? 0,
                                        modifier.Product.Number,
                                        modifier.Product.MeasuringUnitName,
                                        originalTransactionId
                                ));
                                merchantRequest.Tax += (long)(-100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                            }
                        }
                        merchantRequest.Tax += (long)(-100 * Math.Round(secondaryComponent.ResultSum * (secondaryComponent.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                    }
                }
            }
            PluginHelpers.LogDebug(action + ". Fulfill payments.");
            // In refund mode only payments with Refunded status are listed, each with a negated
            // amount.
            merchantRequest.Payments = new List<Payment>(DoMerchantPayments(order, true));

            if (merchantRequest != null)
            {
                PluginContext.Log.Info($"{action} Try Send transaction {merchantRequest.Id}");
                commandExecutor.SendTransaction(merchantRequest);
            }
            else
            {
                PluginContext.Log.Error(action + " Merchant request wrong.");
                PluginHelpers.WriteLog(merchantRequest);
            }
            PluginHelpers.LogDebug(action + " finished.");
        }

        /// <summary>
        /// Builds one item per discount whose type is active and not deleted, with zero price,
        /// total and VAT and quantity 1, using the type id as id and its string form as SKU. An
        /// order with no qualifying discounts yields an empty list.
        /// </summary>
        private List<Item> DoMerchantDiscount(IOrder order)
        {
            List<Item> merchantItems = new List<Item>();
            foreach (var discount in order.Discounts)
            {
                if (!discount.DiscountType.Deleted && discount.DiscountType.IsActive)
                {
                    merchantItems.Add(Item.ProductToItem(
                        discount.DiscountType.Id,
                        discount.DiscountType.Name,
                            string.Empty,
                            0,
                            0,
                            1,
                            0,
                            discount.DiscountType.Id.ToString(), string.Empty
                    ));
                }
            }

            return merchantItems;
        }

        /// <summary>
        /// The refund flag sets both the payment status that is reported (Confirmed or Refunded)
        /// and the sign applied to every amount. Payments with any other status are ignored.
        /// </summary>
        private List<Payment> DoMerchantPayments(IOrder order, bool refund)
        {
            List<Payment> merchantPayments = new List<Payment>();
            PaymentStatus paymentStatus = PaymentStatus.Confirmed;
            int sign = 1;
            if (refund)
            {
                paymentStatus = PaymentStatus.Refunded;
                sign = -1;
            }
            // cashLeft is the part of ResultSum not covered by non-Cash payments of the chosen
            // status, and it caps what default-kind payments report. For example, ResultSum 50
            // with a 30 card payment leaves 20, so a 25 cash payment is reported as 2000 (or -2000
            // for a refund) and a later cash payment as 0.
            decimal cashLeft = order.ResultSum - order.Payments.Where(s => s.Status == paymentStatus && !s.Type.Kind.Equals(Data.Payments.PaymentTypeKind.Cash)).Sum(s => s.Sum);
            foreach (var payment in order.Payments)
            {
                if (payment.Status == paymentStatus)
                {
                    // Amount is set here and set again in each branch. The timestamp is the
                    // current UTC time, not the order's close time.
                    Payment pay = new Payment()
                    {
                        Amount = (long)(sign * 100 * payment.Sum),
                        Timestamp = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.FFZ"),
                    };
                    switch (payment.Type.Kind)
                    {
                        case Data.Payments.PaymentTypeKind.External:
                            // When AdditionalData is not ExternalPaymentItemAdditionalData, pay
                            // keeps its default Type and the amount set above.
                            if (payment.AdditionalData is Data.Payments.ExternalPaymentItemAdditionalData additionalData)
                            {
                                try
                                {
                                    // Any exception while reading the auth data makes the payment
                                    // fall back to CASH with the same amount. This includes a null
                                    // deserialisation result reaching customData.AuthCode.
                                    AuthData customData = additionalData.CustomData.XmlDeserializeFromString<AuthData>();
                                    pay.Type = EnumMerchantPaymentType.CARD;
                                    pay.Card = new Card()
                                    {
                                        AuthCode = customData.AuthCode,
                                        Bin = customData.Bin,
                                        LastFour = customData.LastFour,
                                        Scheme = customData.Scheme,
                                    };
                                    pay.Method = customData.Method;
                                    pay.Amount = (long)(sign * 100 * payment.Sum);
                                }
                                catch
                                {
                                    pay.Type = EnumMerchantPaymentType.CASH;
                                    pay.Amount = (long)(sign * 100 * payment.Sum);
                                }
                            }
                            break;
                        case Data.Payments.PaymentTypeKind.Card:
                            // Card-kind payments get the CASH type, so the merging below combines
                            // them with cash entries.
                            pay.Type = EnumMerchantPaymentType.CASH;
                            pay.Amount = (long)(sign * 100 * payment.Sum);
                            break;
                        case Data.Payments.PaymentTypeKind.Voucher:
                            pay.Type = EnumMerchantPaymentType.GIFTCARD;
                            pay.Amount = (long)(sign * 100 * payment.Sum);
                            break;
                        default:
                            pay.Type = EnumMerchantPaymentType.CASH;
                            // This branch covers Cash and every kind not listed above, and each
                            // such payment uses up cashLeft in turn.
                            decimal cashAmount = Math.Min(payment.Sum, cashLeft);
                            cashLeft -= cashAmount;
                            pay.Amount = (long)(sign * 100 * cashAmount);
                            break;
                    }
                    // Entries are merged by type. A CARD payment joins an existing CARD entry only
                    // when the auth codes match and is otherwise added as a new entry; any other
                    // type is added into the first entry of that type. For example, two CASH
                    // payments of 10 and 5 yield one CASH entry of 1500.
                    var sameTypePayments = merchantPayments.Where(s => s.Type.Equals(pay.Type)).ToList();
                    if (sameTypePayments.Any())
                    {
                        if (pay.Type.Equals(EnumMerchantPaymentType.CARD))
                        {
                            Payment existingPayment = sameTypePayments.FirstOrDefault(ac => ac.Card.AuthCode.Equals(pay.Card.AuthCode));
                            if (existingPayment != null)
                            {
                                existingPayment.Amount += pay.Amount;
                            }
                            else
                            {
                                merchantPayments.Add(pay);
                            }
                        }
                        else
                            sameTypePayments[0].Amount += pay.Amount;
                    }
                    else
                        merchantPayments.Add(pay);
                }
            }

            return merchantPayments;
        }

    }
}
