/*
 * Reports a closed order to the merchant service as a settled sale. OnOrderClosed first requires
 * an External payment whose XML custom data yields a non-empty auth code. It then builds a
 * MerchantRequest from merchant settings, the host terminal and the order, with amount and tax in
 * hundredths and one Item per live product or compound component, each carrying its modifiers
 * under Modifications. Payments come from DoMerchantPayments with refund set to false, and the
 * request goes out through the shared commandExecutor. It runs from the closed-order subscription
 * built in the constructor, so terminal and commandExecutor are already set.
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
        /// Runs for an order that the subscription sees reaching Closed status on this terminal.
        /// Its id is already recorded as closed before this call, so returning early sends nothing
        /// and the order is not picked up again.
        /// </summary>
        private void OnOrderClosed(IOrder order)
        {
            PluginHelpers.LogDebug("OnOrderClosed started.");
            PluginHelpers.WriteLog(order);
            // Only External-kind payments pass this filter, while the deletion path also accepts
            // Card payments.
            var e_payments = order.Payments.Where(e => e.Type.Kind.Equals(Data.Payments.PaymentTypeKind.External));
            if (!e_payments.Any())
            {
                PluginContext.Log.Warn($"OnOrderClosed {order.Id}  haven't external payments.");
                return;
            }
            // The loop stops at the first external payment whose custom data deserialises to an
            // AuthData with a non-empty AuthCode. A null deserialisation result counts as an empty
            // code, so that payment does not qualify.
            bool isExternalPayment = false;
            foreach (var payment in e_payments)
            {
                if (payment.AdditionalData is Data.Payments.ExternalPaymentItemAdditionalData additionalData)
                {
                    AuthData authData = additionalData.CustomData.XmlDeserializeFromString<AuthData>();
                    string authCode = authData?.AuthCode ?? string.Empty;
                    if (!string.IsNullOrEmpty(authCode))
                    {
                        PluginHelpers.LogDebug($"Incoming authdata", true);
                        PluginHelpers.WriteLog(authData);
                        isExternalPayment = true;
                        break;
                    }
                }
            }
            if (!isExternalPayment)
            {
                PluginContext.Log.Warn($"OnOrderClosed {order.Id}  haven't external payments to NormeRo.");
                return;
            }
            PluginContext.Log.Info($"OnOrderClosed {order.Id}  have {order.Payments.Where(e => e.Type.Kind.Equals(Data.Payments.PaymentTypeKind.Card) || e.Type.Kind.Equals(Data.Payments.PaymentTypeKind.External)).Count()} external payments.");
            // The request Id is the Guid that PluginHelpers.FluxOrders.AddOrder returns for this
            // order, not the order id that the deletion path uses.
            Guid transactionId = PluginHelpers.FluxOrders.AddOrder(order.Id);
            var merchantRequest = new MerchantRequest()
            {
                Id = transactionId,
                Latitude = PluginHelpers.MerchantSettings.Latitude,
                Longitude = PluginHelpers.MerchantSettings.Longitude,
                MerchantId = PluginHelpers.MerchantSettings.MerchantId,
                Status = EnumMerchantStatus.SETTLED,
                StoreId = PluginHelpers.MerchantSettings.StoreId,
                StoreName = PluginHelpers.MerchantSettings.StoreName,
                TerminalId = terminal.Id.ToString(),
            };
            // The timestamp is the close time, or the current time when the order has none, plus
            // two seconds, converted to UTC. T and Z are literal characters, and FF prints up to
            // two fraction digits without trailing zeros.
            merchantRequest.TransactionDate = ((order.CloseTime ?? DateTime.Now).AddSeconds(2)).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.FFZ");
            // Money is sent in hundredths, and the cast truncates, so a ResultSum of 12.345
            // becomes 1234.
            merchantRequest.Amount = (long)(100 * order.ResultSum);
            // Tax starts at zero and is accumulated below, per product, component and modifier.
            merchantRequest.Tax = 0;
            merchantRequest.Currency = PluginHelpers.MerchantSettings.Currency;
            merchantRequest.Address = new Address()
            {
                Country = PluginHelpers.MerchantSettings.Country,
                Locality = PluginHelpers.MerchantSettings.Locality,
                PostalCode = PluginHelpers.MerchantSettings.PostalCode,
                Region = PluginHelpers.MerchantSettings.Region,
                StreetAddress = PluginHelpers.MerchantSettings.StreetAddress,
            };
            merchantRequest.Items = new List<Item>();

            PluginHelpers.LogDebug("OnOrderClosed. Fulfill products.");
            foreach (var orderItem in order.Items)
            {
                // Deleted items are skipped, so they add neither lines nor tax.
                if (orderItem.Deleted)
                    continue;
                if (orderItem is IOrderProductItem product)
                {
                    if (product.Deleted)
                        continue;
                    // Sale lines pass null as originalTransactionId, while the deletion path
                    // passes the order's last transaction id here.
                    merchantRequest.Items.Add(Item.ProductToItem(
                            id: product.Id,
                            name: product.Product.Name,
                            category: product.Product.Category?.Name ?? String.Empty,
                            price: product.Price,
                            total: product.ResultSum,
                            qty: product.Amount,
                            vatRate: product.TaxPercent ?? 0,
                            sku: product.Product.Number,
                            unit: product.Product.MeasuringUnitName,
                            originalTransactionId: null
                    ));
                    if (product.AssignedModifiers.Any())
                    {
                        // Modifiers are nested under the product line just added. The list starts
                        // from that line's existing Modifications, or from a new list when that is
                        // null, and a copy of the filled list is assigned back after the loop.
                        var modifications = merchantRequest.Items.Last().Modifications ?? new List<Item>();
                        foreach (var modifier in product.AssignedModifiers)
                        {
                            modifications.Add(Item.ProductToItem(
                                    id: modifier.Id,
                                    name: modifier.Product.Name,
                                    category: modifier.Product.Category?.Name ?? String.Empty,
                                    price: modifier.Price,
                                    total: modifier.ResultSum,
                                    qty: modifier.Amount,
                                    vatRate: modifier.TaxPercent ?? 0,
                                    sku: modifier.Product.Number,
                                    unit: modifier.Product.MeasuringUnitName,
                                    originalTransactionId: null
                            ));
                            // Line tax is ResultSum × TaxPercent / 100, rounded to two decimals
                            // half-to-even, then scaled to hundredths. For example, ResultSum
                            // 10.25 at 10% gives 1.025, which rounds to 1.02 and is added as 102;
                            // a missing TaxPercent counts as zero.
                            merchantRequest.Tax += (long)(100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                        }
                        merchantRequest.Items.Last().Modifications = new List<Item>(modifications);
                    }
                    // The product's own tax is added after the tax of its modifiers.
                    merchantRequest.Tax += (long)(100 * Math.Round(product.ResultSum * (product.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                }
                else if (orderItem is IOrderCompoundItem compound)
                {
                    if (compound.Deleted)
                        continue;
                    // With a secondary component present, each of the two components is reported
                    // with quantity 0.5; a lone primary component gets quantity 1. Price and
                    // ResultSum are passed as they are, whatever the quantity.
                    decimal multiplicator = compound.SecondaryComponent == null ? 1.0m : 0.5m;
                    if (compound.PrimaryComponent != null)
                    {
                        var primaryComponent = compound.PrimaryComponent;
                        merchantRequest.Items.Add(Item.ProductToItem(
                                id: primaryComponent.Id,
                                name: primaryComponent.Product.Name,
                                category: primaryComponent.Product.Category?.Name ?? String.Empty,
                                price: primaryComponent.Price,
                                total: primaryComponent.ResultSum,
                                qty: multiplicator,
                                vatRate: primaryComponent.TaxPercent ?? 0,
                                sku: primaryComponent.Product.Number,
                                unit: primaryComponent.Product.MeasuringUnitName,
                                originalTransactionId: null
                        ));

                        // The primary component's modifiers and, after them, the compound's common
                        // modifiers are both nested under the primary component's line.
                        if (primaryComponent.Modifiers.Any())
                        {
                            var modifications = merchantRequest.Items.Last().Modifications ?? new List<Item>();
                            foreach (var modifier in primaryComponent.Modifiers)
                            {
                                modifications.Add(Item.ProductToItem(
                                        id: modifier.Id,
                                        name: modifier.Product.Name,
                                        category: modifier.Product.Category?.Name ?? String.Empty,
                                        price: modifier.Price,
                                        total: modifier.ResultSum,
                                        qty: modifier.Amount,
                                        vatRate: modifier.TaxPercent ?? 0,
                                        sku: modifier.Product.Number,
                                        unit: modifier.Product.MeasuringUnitName,
                                        originalTransactionId: null

                                ));
                                merchantRequest.Tax += (long)(100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                            }
                            merchantRequest.Items.Last().Modifications = new List<Item>(modifications);
                        }
                        // Common modifiers sit inside the primary-component branch, so they are
                        // sent only when a primary component exists.
                        if (compound.CommonModifiers.Any())
                        {
                            var modifications = merchantRequest.Items.Last().Modifications ?? new List<Item>();
                            foreach (var modifier in compound.CommonModifiers)
                            {
                                modifications.Add(Item.ProductToItem(
                                        id: modifier.Id,
                                        name: modifier.Product.Name,
                                        category: modifier.Product.Category?.Name ?? String.Empty,
                                        price: modifier.Price,
                                        total: modifier.ResultSum,
                                        qty: modifier.Amount,
                                        vatRate: modifier.TaxPercent ?? 0,
                                        sku: modifier.Product.Number,
                                        unit: modifier.Product.MeasuringUnitName,
                                        originalTransactionId: null
                                ));
                                merchantRequest.Tax += (long)(100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                            }
                            merchantRequest.Items.Last().Modifications = new List<Item>(modifications);
                        }
                        merchantRequest.Tax += (long)(100 * Math.Round(primaryComponent.ResultSum * (primaryComponent.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                    }
                    // The secondary component gets its own line, which carries only its own
                    // modifiers.
                    if (compound.SecondaryComponent != null)
                    {
                        var secondaryComponent = compound.SecondaryComponent;
                        merchantRequest.Items.Add(Item.ProductToItem(
                                id: secondaryComponent.Id,
                                name: secondaryComponent.Product.Name,
                                category: secondaryComponent.Product.Category?.Name ?? String.Empty,
                                price: secondaryComponent.Price,
                                total: secondaryComponent.ResultSum,
                                qty: multiplicator,
                                vatRate: secondaryComponent.TaxPercent ?? 0,
                                sku: secondaryComponent.Product.Number,
                                unit: secondaryComponent.Product.MeasuringUnitName,
                                originalTransactionId: null
                        ));

                        if (secondaryComponent.Modifiers.Any())
                        {
                            var modifications = merchantRequest.Items.Last().Modifications ?? new List<Item>();
                            foreach (var modifier in secondaryComponent.Modifiers)
                            {
                                modifications.Add(Item.ProductToItem(
                                        id: modifier.Id,
                                        name: modifier.Product.Name,
                                        category: modifier.Product.Category?.Name ?? String.Empty,
                                        price: modifier.Price,
                                        total: modifier.ResultSum,
                                        qty: modifier.Amount,
                                        vatRate: modifier.TaxPercent ?? 0,
                                        sku: modifier.Product.Number,
                                        unit: modifier.Product.MeasuringUnitName,
                                        originalTransactionId: null
                                ));
                                merchantRequest.Tax += (long)(100 * Math.Round(modifier.ResultSum * (modifier.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                            }
                            merchantRequest.Items.Last().Modifications = new List<Item>(modifications);
                        }
                        merchantRequest.Tax += (long)(100 * Math.Round(secondaryComponent.ResultSum * (secondaryComponent.TaxPercent ?? 0) / 100, 2, MidpointRounding.ToEven));
                    }
                }
            }
            PluginHelpers.LogDebug("OnOrderClosed. Fulfill payments.");
            // In non-refund mode only payments with Confirmed status are listed, with positive
            // amounts.
            merchantRequest.Payments = new List<Payment>(DoMerchantPayments(order, false));


            if (merchantRequest != null)
            {
                PluginContext.Log.Info($"OnOrderClosed Try Send transaction {merchantRequest.Id}");
                // The request goes to the commandExecutor that the constructor authenticated.
                commandExecutor.SendTransaction(merchantRequest);
            }
            else
            {
                PluginContext.Log.Error($"OnOrderClosed Merchant request wrong.");
                PluginHelpers.WriteLog(merchantRequest);
            }

            PluginHelpers.LogDebug("OnOrderClosed finished.");
        }
    }
}
