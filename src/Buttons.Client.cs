/*
 * Edits the client id and secret held in the isolated settings and shows a SHA-256 digest of the
 * two together. Each pass shows a chooser, then takes PluginHelpers.IsolatedSettings, or a fresh
 * PluginIsolatedSettings when none exists. It applies the chosen action and saves through
 * IsolatedSettingsFactory. A change is kept only if the entered text differs from the stored value
 * and the user confirms it through AreYouSureYesNo. Closing the chooser ends the loop and reopens
 * the top menu via LorraNixMenu.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.LorraNix.Resource;
using Resto.Front.Api.LorraNix.Settings;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.LorraNix
{
    internal sealed partial class Buttons
    {
        private void MenuClient(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} call {Language.MenuClient} menu");

            NormeRoButtonMenu buttonChoose;
            do
            {
                var menuItem = new List<NormeRoButtonMenu>
                {
                    new NormeRoButtonMenu(20001, Language.MenuClientShowSHA256),
                    new NormeRoButtonMenu(20002, Language.MenuClientClientId),
                    new NormeRoButtonMenu(20003, Language.MenuClientClientSecret),
                };

                buttonChoose = viewManager.ShowChooserPopup(Name.PluginName, menuItem, this.menuSelect);
                // With no stored settings, a new default object is used and then saved at the end
                // of the pass.
                var isolatedSettings = PluginHelpers.IsolatedSettings ?? new PluginIsolatedSettings();

                switch (buttonChoose?.Id)
                {
                    case 20001:
                        PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} call {Language.MenuClientShowSHA256} menu");
                        PluginContext.Operations.TryGetReceiptChequePrinter(true);
                        // Hashes ClientId followed directly by ClientSecret with no separator; a
                        // null part contributes nothing to the concatenated text.
                        viewManager.ShowOkPopup(Language.MenuClientShowSHA256, this.ComputeSha256Hash(isolatedSettings.ClientId + isolatedSettings.ClientSecret));
                        break;

                    case 20002:
                        PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} call {Language.MenuClientClientId} menu");
                        string newClientId = viewManager.ShowKeyboard(Language.MenuClientClientId, isolatedSettings?.ClientId ?? string.Empty, false, 60, false, true);
                        // A null from the keyboard makes the comparison yield null rather than
                        // false, so nothing changes; identical text is also ignored.
                        if (newClientId?.Equals(isolatedSettings.ClientId) == false && AreYouSureYesNo(viewManager, Language.MenuClientClientId))
                        {
                            isolatedSettings.ClientId = newClientId;
                            PluginContext.Log.Warn($"User {PluginHelpers.CurrentUser} changed ClientId");
                        }
                        break;

                    case 20003:
                        PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} call {Language.MenuClientClientSecret} menu");
                        string newClientSecret = viewManager.ShowKeyboard(Language.MenuClientClientSecret, isolatedSettings.ClientSecret, false, 60, false, true);
                        // Same rule as the client id: null or unchanged input is dropped before
                        // any confirmation is asked.
                        if (newClientSecret?.Equals(isolatedSettings.ClientSecret) == false && AreYouSureYesNo(viewManager, Language.MenuClientClientSecret))
                        {
                            isolatedSettings.ClientSecret = newClientSecret;
                            PluginContext.Log.Warn($"User {PluginHelpers.CurrentUser} changed ClientSecret");
                        }
                        break;
                }
                // Saved after every pass, even when the user only viewed the hash or cancelled.
                IsolatedSettingsFactory.Save(isolatedSettings);
                
            } while (buttonChoose != null);
            this.LorraNixMenu(viewManager,receiptPrinter);
        }
        /// <summary>
        /// Builds the question by filling the menu item's name into the localized template, and
        /// returns the yes/no popup's answer.
        /// </summary>
        private bool AreYouSureYesNo(IViewManager viewManager, string menuItem)
        {
            return viewManager.ShowYesNoPopup(menuItem, string.Format(Language.AreYouSureThatYouWouldLikeChange, menuItem));
        }
        
        /// <summary>
        /// Returns the lowercase hex SHA-256 digest of the UTF-8 bytes of rawData. The 32 digest
        /// bytes become 64 characters, two digits per byte, so 0x0A is written as "0a".
        /// </summary>
        private string ComputeSha256Hash(string rawData)
        {
            using (var sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                var builder = new StringBuilder();
                for (var i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }

                return builder.ToString();
            }
        }
    }
}
