/*
 * Shows the plugin's top menu with three entries and sends the pick, by its id, to the merchant,
 * client or additional-parameters submenu. Those submenus loop on their own; closing this chooser
 * simply returns.
 */
using System.Collections.Generic;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.LorraNix.Resource;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.LorraNix
{
    internal sealed partial class Buttons
    {
        private void LorraNixMenu(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} call Plugin menu");

            List<NormeRoButtonMenu> menuItem = new List<NormeRoButtonMenu>()
            {
                new NormeRoButtonMenu(10000, Language.MenuMerchant),
                new NormeRoButtonMenu(20000, Language.MenuClient),
                new NormeRoButtonMenu(30000, Language.MenuAdditionalParams),
            };
            // menuSelect supplies each item's Name as its displayed label.
            var buttonChoose = viewManager.ShowChooserPopup(Name.PluginName, menuItem, this.menuSelect);
            switch (buttonChoose?.Id)
            {
                // The ids 10000, 20000 and 30000 head the ranges the submenus use for their own
                // entries (10001 and up, 20001 and up, 30001 and up).
                case 10000:
                    this.MenuMerchant(viewManager, receiptPrinter);
                    break;
                case 20000:
                    this.MenuClient(viewManager, receiptPrinter);
                    break;
                case 30000:
                    this.MenuAdditionalParams(viewManager, receiptPrinter);
                    break;
            }
        }
    }
}
