/*
 * Lets the user toggle the host and debug-mode flags and set the connection timeout, working
 * directly on PluginHelpers.MerchantSettings. Each pass of the loop loads the settings, builds
 * labels from the current flags, shows a chooser, applies the chosen change and saves. The menu
 * therefore stays open until the popup returns no choice. On exit it calls LorraNixMenu to show
 * the top menu again.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.LorraNix.Resource;
using Resto.Front.Api.LorraNix.Settings;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.LorraNix
{
    internal sealed partial class Buttons
    {
        private void MenuAdditionalParams(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} call {Language.MenuAdditionalParams} menu");

            NormeRoButtonMenu buttonChoose;
            do
            {
                PopularSettingsFactory.Load();
                // The label shows the current debug-mode state using localized text.
                string debugMode = PluginHelpers.MerchantSettings.DebugMode
                    ? Language.MenuDebugModeON
                    : Language.MenuDebugModeOff;
                // The label names the host the toggle would switch to: when TestHost is true it
                // offers the live host, otherwise the test host.
                string testHost = PluginHelpers.MerchantSettings.TestHost
                    ? "Use LIVE host" :
                    "Use TEST host";
                // This snapshot is taken before any change, so each toggle below inverts the value
                // read at the start of this pass.
                var oldMerchantSettings = new PopularSettings(PluginHelpers.MerchantSettings);
                var menuItem = new List<NormeRoButtonMenu>
                {
                    new NormeRoButtonMenu(30001, testHost),
                    new NormeRoButtonMenu(30002, debugMode),
                    new NormeRoButtonMenu(30003, Language.MenuConnectionTimeout),
                };

                buttonChoose = viewManager.ShowChooserPopup(Name.PluginName, menuItem, this.menuSelect);
                switch (buttonChoose?.Id)
                {
                    case 30001:
                        PluginHelpers.MerchantSettings.TestHost = !oldMerchantSettings.TestHost;
                        // The warning asks the user to restart the front application after the
                        // host flag flips.
                        PluginContext.Operations.AddWarningMessage("You just now changing host communication! Please restart iikoFront!", Name.PluginName);
                        PluginContext.Log.Warn($"Test host in use : {PluginHelpers.MerchantSettings.TestHost}");
                        break;

                    case 30002:
                        PluginHelpers.MerchantSettings.DebugMode = !oldMerchantSettings.DebugMode;
                        PluginContext.Log.Warn($"DebugMode : {PluginHelpers.MerchantSettings.DebugMode}");
                        break;

                    case 30003:
                        // Opens a numeric dialog seeded with the current timeout. Only a
                        // NumberInputDialogResult updates it; any other result leaves TimeOut
                        // unchanged.
                        var result = viewManager.ShowInputDialog($"{Language.MenuConnectionTimeout} (in sec), e.g. 15", InputDialogTypes.Number, PluginHelpers.MerchantSettings.TimeOut);
                        if (result is NumberInputDialogResult res)
                        {
                            PluginHelpers.MerchantSettings.TimeOut = res.Number;
                            PluginContext.Log.Warn($"New connection timeout : {PluginHelpers.MerchantSettings.TimeOut} sec");
                        }
                        break;
                }

                // Saves on every pass, including the last one, where the popup was closed and
                // nothing changed.
                PopularSettingsFactory.Save(PluginHelpers.MerchantSettings);
                
            } while (buttonChoose != null);
            // Returns by making a new call to the top menu rather than unwinding to it, so each
            // round trip nests one more call.
            this.LorraNixMenu(viewManager,receiptPrinter);
        }
    }
}
