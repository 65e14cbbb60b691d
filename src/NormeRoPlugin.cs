/*
 * Plugin entry point. The constructor loads both settings sets and the per-order id store before
 * it builds the buttons and the status notifier, and Dispose releases those two in the reverse
 * order.
 */
using Resto.Front.Api.LorraNix.Settings;

namespace Resto.Front.Api.LorraNix
{
    public sealed class NormeRoPlugin : IFrontPlugin
    {
        private readonly Buttons buttons;
        private readonly OrderStatusChangeNotifier orderStatusChangeNotifier;

        public NormeRoPlugin()
        {
            PopularSettingsFactory.Load();
            IsolatedSettingsFactory.Load();
            PluginHelpers.FluxOrders = new FluxOrders();
            buttons = new Buttons();
            orderStatusChangeNotifier = new OrderStatusChangeNotifier();
        }

        public void Dispose()
        {
            orderStatusChangeNotifier.Dispose();
            buttons.Dispose();
        }
    }
}
