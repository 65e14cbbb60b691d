// Stand-in for iiko's Front API SDK: the plugin's entry types and the host services it calls; iikoFront (here stubs/Front) sets them.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static ILog Log { get; set; }
        public static IIntegrationService Integration { get; set; }
    }

    public interface IOperationService
    {
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback);
        void AddErrorMessage(string message, string source);
        void AddWarningMessage(string message, string source);
        IRestaurant GetHostRestaurant();
        ITerminal GetHostTerminal();
        IEnumerable<IPointOfSale> GetHostTerminalPointsOfSale();
        IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed);
        IUser GetCurrentUser();
        IReceiptPrinter TryGetReceiptChequePrinter(bool allowUserChoice);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<(IOrder order, IViewManager vm)> BeforeDeleteOrder { get; }
    }

    public interface ILog
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface IIntegrationService
    {
        string GetConfigsDirectoryPath();
    }
}
