/*
 * Connects host order notifications to the merchant reporting handlers and owns those
 * subscriptions. The constructor authenticates the commandExecutor, captures the host terminal and
 * seeds id lists from the current orders, so orders already Closed or Deleted are not reported
 * again. Before-delete notifications are subscribed on every terminal. Closed and deleted order
 * changes are subscribed only on a terminal with points of sale, and each is filtered to orders
 * last changed on this terminal. Dispose releases the subscriptions.
 */
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.LorraNix.JSON;
using Resto.Front.Api.LorraNix.JSON.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Resto.Front.Api.LorraNix
{
    internal sealed partial class OrderStatusChangeNotifier : IDisposable
    {
        private readonly CommandExecutor commandExecutor;
        private readonly ITerminal terminal;
        /// <summary>
        /// Subscription handles are pushed as they are created, and Dispose pops them, so they are
        /// released in reverse order.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();

        private void OnOrderDeleting(IOrder order)
        {
            DoOrderDeletedOrStorned(order, "OnOrderDeleting");

        }

        private void OnOrderStorned(IOrder order)
        {
            DoOrderDeletedOrStorned(order, "OnOrderStorned");
        }
        public OrderStatusChangeNotifier()
        {
            PluginContext.Log.Info("Subscribe to OrderStatusChangeNotifier.");
            commandExecutor = new CommandExecutor();
            commandExecutor.Authenticate(true);
            PluginContext.Log.Info("OrderStatusChangeNotifier authentication success.");
            terminal = PluginContext.Operations.GetHostTerminal();
            IReadOnlyList<IOrder> orders = PluginContext.Operations.GetOrders(false, false);
            var deletedAndStornedOrderIds = orders.Where(o => o.Status == OrderStatus.Deleted).Select(o => o.Id).ToList();


            subscriptions.Push(PluginContext.Notifications.BeforeDeleteOrder.Subscribe(x =>
            {
                // Recording the id first keeps both OrderChanged pipelines from handling this
                // order again when it later shows up as Deleted.
                deletedAndStornedOrderIds.Add(x.Item1.Id);

                OnOrderDeleting(x.Item1);
            }));

            var terminalPointsOfSaleIDs = PluginContext.Operations.GetHostTerminalPointsOfSale().Select(i => i.Id).ToArray();
            // Without points of sale the constructor returns here, leaving only the before-delete
            // subscription active.
            if (terminalPointsOfSaleIDs.Length == 0)
            {
                PluginContext.Log.Info("It's not cash terminal, orders will not be closed on this terminal.");
                return;
            }

            var closedOrderIds = orders.Where(o => o.Status == OrderStatus.Closed).Select(o => o.Id).ToList();

            // The id is recorded before the terminal filter, so an order closed on another
            // terminal is also marked and never checked again. Each order is therefore reported as
            // closed at most once for the life of this object.
            subscriptions.Push(PluginContext.Notifications.OrderChanged
                .Select(e => e.Entity)
                .Where(o => o.Status == OrderStatus.Closed
                         && !closedOrderIds.Contains(o.Id)
                         && !deletedAndStornedOrderIds.Contains(o.Id)
                )
                .Do(o => closedOrderIds.Add(o.Id))
                .Where(IsSavedOnCurrentTerminal)
                .Subscribe(OnOrderClosed));

            subscriptions.Push(PluginContext.Notifications.OrderChanged
                .Select(e => e.Entity)
                .Where(o => o.Status == OrderStatus.Deleted
                         && !deletedAndStornedOrderIds.Contains(o.Id)
                )
                .Do(o => deletedAndStornedOrderIds.Add(o.Id))
                .Where(IsStornedOnCurrentTerminal)
                .Subscribe(OnOrderStorned));
        }





        private bool IsSavedOnCurrentTerminal(IOrder order)
        {
            Guid currentId = order.LastChangedTerminalId;
            PluginHelpers.LogDebug($"IsSavedOnCurrentTerminal. {terminal.Id.Equals(currentId)}", true);
            return terminal.Id.Equals(currentId);
        }


        private bool IsStornedOnCurrentTerminal(IOrder order)
        {
            // An order whose items all have a DeletionMethod is not treated as storned. An order
            // with no items also returns false, because All is true on an empty sequence.
            if (order.Items.All(i => i.DeletionMethod != null))
            {
                return false;
            }
            PluginHelpers.LogDebug($"IsStornedOnCurrentTerminal. { IsSavedOnCurrentTerminal(order)}", true);

            return IsSavedOnCurrentTerminal(order);




        }


        public void Dispose()
        {
            // A RemotingException from one handle is swallowed, so the remaining handles still get
            // disposed.
            while (subscriptions.Any())
            {
                var subscription = subscriptions.Pop();
                try
                {
                    subscription.Dispose();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                }
            }
        }
    }
}
