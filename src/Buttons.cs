/*
 * Registers the plugin's button in the plugins menu on construction and removes the registration
 * on disposal.
 */
using System;
using System.Reactive.Disposables;
using Resto.Front.Api.LorraNix.Resource;
using Resto.Front.Api.LorraNix.Settings;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.LorraNix
{
    internal sealed partial class Buttons : IDisposable
    {
        private readonly CompositeDisposable subscriptions;
        /// <summary>
        /// Used by every chooser in the class to show an item's Name as its label.
        /// </summary>
        private readonly Func<NormeRoButtonMenu, string> menuSelect = item => item.Name;

        public Buttons()
        {
            this.subscriptions = new CompositeDisposable();
            // The callback passes the tuple's two items on as the view manager and the receipt
            // printer.
            this.subscriptions.Add(PluginContext.Operations.AddButtonToPluginsMenu(Name.PluginName,
                e =>
                {
                    this.LorraNixMenu(e.Item1, e.Item2);
                }));
        }
        public void Dispose()
        {
            // Disposes the handle returned by AddButtonToPluginsMenu together with the composite.
            this.subscriptions.Dispose();
        }
    }
}
