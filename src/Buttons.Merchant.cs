/*
 * Edits the merchant and store details and the currency kept in the popular settings. Each pass
 * calls PopularSettingsFactory.Load, copies PluginHelpers.MerchantSettings into merchantSettings,
 * shows a chooser and writes any accepted change into that copy, which is saved at the end of the
 * pass. Comparisons and log lines read from PluginHelpers.MerchantSettings, while edits go only
 * into the copy. Text fields share one pattern: prompt with the current value or a default, then
 * ask for confirmation only if the stored value is empty or differs from the input. Closing the
 * chooser ends the loop and the method returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.LorraNix.Resource;
using Resto.Front.Api.LorraNix.Settings;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.LorraNix
{
    internal sealed partial class Buttons
    {
        private void MenuMerchant(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} call {Language.MenuMerchant} menu");

            NormeRoButtonMenu buttonChoose;
            do
            {
                PopularSettingsFactory.Load();
                // Working copy for this pass. Edits land here and reach storage only through the
                // Save call at the end of the loop body.
                var merchantSettings = new PopularSettings(PluginHelpers.MerchantSettings);
                var menuItem = new List<NormeRoButtonMenu>
                {
                    new NormeRoButtonMenu(10001, Language.MerchantMenuShowRestarauntInfo),
                    new NormeRoButtonMenu(10002, Language.MerchantMenuMerchantId),
                    new NormeRoButtonMenu(10003, Language.MerchantMenuStoreId),
                    new NormeRoButtonMenu(10004, Language.MerchantMenuStoreName),
                    new NormeRoButtonMenu(10005, Language.MerchantMenuLatitude),
                    new NormeRoButtonMenu(10006, Language.MerchantMenuLongitude),
                    new NormeRoButtonMenu(10007, Language.MerchantMenuCountry),
                    new NormeRoButtonMenu(10008, Language.MerchantMenuRegion),
                    new NormeRoButtonMenu(10009, Language.MerchantMenuPostalCode),
                    new NormeRoButtonMenu(10010, Language.MerchantMenuLocality),
                    new NormeRoButtonMenu(10011, Language.MerchantMenuStreetAddress),
                    new NormeRoButtonMenu(10012, Language.MerchantMenuCurrency),
                };

                buttonChoose = viewManager.ShowChooserPopup(Name.PluginName, menuItem, this.menuSelect);
                switch (buttonChoose?.Id)
                {
                    case 10001:
                        // With no settings loaded there is nothing to show, so the popup is
                        // skipped.
                        if (PluginHelpers.MerchantSettings == null)
                            break;

                        // Shows each field as a label line followed by its value on the next line,
                        // separated by CRLF.
                        viewManager.ShowClosePopup(Language.MerchantMenuShowRestarauntInfo, $"{Language.MerchantMenuMerchantId} : \r\n{PluginHelpers.MerchantSettings.MerchantId}\r\n" +
                                  $"{Language.MerchantMenuStoreId} : \r\n{PluginHelpers.MerchantSettings.StoreId}\r\n" +
                                  $"{Language.MerchantMenuStoreName} : \r\n{PluginHelpers.MerchantSettings.StoreName}\r\n" +
                                  $"{Language.MerchantMenuLatitude} : \r\n{PluginHelpers.MerchantSettings.Latitude}\r\n" +
                                  $"{Language.MerchantMenuLongitude} : \r\n{PluginHelpers.MerchantSettings.Longitude}\r\n" +
                                  $"{Language.MerchantMenuCountry} : \r\n{PluginHelpers.MerchantSettings.Country}\r\n" +
                                  $"{Language.MerchantMenuRegion} : \r\n{PluginHelpers.MerchantSettings.Region}\r\n" +
                                  $"{Language.MerchantMenuPostalCode} : \r\n{PluginHelpers.MerchantSettings.PostalCode}\r\n" +
                                  $"{Language.MerchantMenuLocality} : \r\n{PluginHelpers.MerchantSettings.Locality}\r\n" +
                                  $"{Language.MerchantMenuStreetAddress} : \r\n{PluginHelpers.MerchantSettings.StreetAddress}\r\n" +
                                  $"{Language.MerchantMenuCurrency} : \r\n{PluginHelpers.MerchantSettings.Currency}");
                        break;

                    case 10002:
                        // The prompt is seeded with the current id, or with an empty string when
                        // none is set.
                        string newMerchantId = viewManager.ShowKeyboard(Language.MerchantMenuMerchantId, PluginHelpers.MerchantSettings?.MerchantId ?? string.Empty, false, 255, false, false);
                        // An empty stored value always counts as a change, so confirmation is
                        // asked even for empty input. Equal non-empty text skips the prompt: with
                        // "M1" stored, typing "M1" does nothing, while "M2" asks for confirmation.
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.MerchantId) || !PluginHelpers.MerchantSettings.MerchantId.Equals(newMerchantId)) && AreYouSureYesNo(viewManager, Language.MerchantMenuMerchantId))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuMerchantId}\" from \"{PluginHelpers.MerchantSettings.MerchantId}\" to \"{newMerchantId}\"");
                            merchantSettings.MerchantId = newMerchantId;
                        }
                        break;

                    case 10003:
                        // With no stored id, the prompt suggests the host restaurant's CrmId as
                        // text.
                        string newStoreId = viewManager.ShowKeyboard(Language.MerchantMenuStoreId, PluginHelpers.MerchantSettings?.StoreId ?? PluginContext.Operations.GetHostRestaurant().CrmId.ToString(), false, 255, false, false);
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.StoreId) || !PluginHelpers.MerchantSettings.StoreId.Equals(newStoreId)) && AreYouSureYesNo(viewManager, Language.MerchantMenuStoreId))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuStoreId}\" from \"{PluginHelpers.MerchantSettings.StoreId}\" to \"{newStoreId}\"");
                            merchantSettings.StoreId = newStoreId;
                        }
                        break;

                    case 10004:
                        // Falls back to the host restaurant's name as the suggested value.
                        string newStoreName = viewManager.ShowKeyboard(Language.MerchantMenuStoreName, PluginHelpers.MerchantSettings?.StoreName ?? PluginContext.Operations.GetHostRestaurant().Name, false, 255, false, false);
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.StoreName) || !PluginHelpers.MerchantSettings.StoreName.Equals(newStoreName)) && AreYouSureYesNo(viewManager, Language.MerchantMenuStoreName))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuStoreName}\" from \"{PluginHelpers.MerchantSettings.StoreName}\" to \"{newStoreName}\"");
                            merchantSettings.StoreName = newStoreName;
                        }
                        break;

                    case 10005:
                        // Starts at zero so the variable is assigned even when the loop below
                        // exits on empty input.
                        decimal newLatitude = 0;
                        string newLatitudeStr;
                        // Repeats the prompt until the input is empty, which abandons the edit, or
                        // parses and lies within -90 to 90. Parsing uses the invariant culture
                        // with NumberStyles.Any, so the decimal point must be a dot and a comma is
                        // read as a group separator. For example, "55,7" reads as 557 and fails
                        // the range check, while "55.75222" is accepted.
                        do
                        {
                            // The current value is shown in invariant form so it parses back the
                            // same way; with no value stored, the keyboard receives null.
                            newLatitudeStr = viewManager.ShowKeyboard($"{Language.MerchantMenuLatitude}, e.g. 55.75222", PluginHelpers.MerchantSettings?.Latitude?.ToString(CultureInfo.InvariantCulture), false, 12, false, false);
                            if (string.IsNullOrEmpty(newLatitudeStr)) break;
                            if (!decimal.TryParse(newLatitudeStr, NumberStyles.Any, CultureInfo.InvariantCulture, out newLatitude))
                                viewManager.ShowErrorPopup($"{Language.EM_VariableShouldBeDecimal}, e.g. 55.75222");
                            else if (newLatitude > 90 || newLatitude < -90)
                                viewManager.ShowErrorPopup($"Variable should be more or equal -90 or less or euqal 90.");
                            else
                                break;
                        } while (true);
                        // Latitude is compared as a nullable decimal, so an unset stored value
                        // differs from any entry and always leads to confirmation.
                        if (!string.IsNullOrEmpty(newLatitudeStr) && PluginHelpers.MerchantSettings.Latitude != newLatitude && AreYouSureYesNo(viewManager, Language.MerchantMenuLatitude))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuLatitude}\" from \"{PluginHelpers.MerchantSettings.Latitude}\" to \"{newLatitude}\"");
                            merchantSettings.Latitude = newLatitude;
                        }
                        break;

                    case 10006:
                        // Same scheme as latitude, with the accepted range widened to -180 through
                        // 180.
                        decimal newLongitude = 0;
                        string newLongitudeStr;
                        // For example, "181" shows the range error and prompts again, while
                        // "37.61556" ends the loop.
                        do
                        {
                            newLongitudeStr = viewManager.ShowKeyboard($"{Language.MerchantMenuLongitude}, e.g. 37.61556", PluginHelpers.MerchantSettings?.Longitude?.ToString(CultureInfo.InvariantCulture), false, 12, false, false);
                            if (string.IsNullOrEmpty(newLongitudeStr)) break;
                            if (!decimal.TryParse(newLongitudeStr, NumberStyles.Any, CultureInfo.InvariantCulture, out newLongitude))
                                viewManager.ShowErrorPopup($"{Language.EM_VariableShouldBeDecimal}, e.g. 37.61556");
                            else if (newLongitude > 180 || newLongitude < -180)
                                viewManager.ShowErrorPopup($"Variable should be more or equal -180 or less or euqal 180.");
                            else
                                break;
                        } while (true);
                        // Empty input skips this step entirely, leaving the stored longitude
                        // untouched.
                        if (!string.IsNullOrEmpty(newLongitudeStr) && PluginHelpers.MerchantSettings.Longitude != newLongitude && AreYouSureYesNo(viewManager, Language.MerchantMenuLongitude))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuLongitude}\" from \"{PluginHelpers.MerchantSettings.Longitude}\" to \"{newLongitude}\"");
                            merchantSettings.Longitude = newLongitude;
                        }
                        break;

                    case 10007:
                        // Suggests a fixed country name when none is stored.
                        string newCountry = viewManager.ShowKeyboard(Language.MerchantMenuCountry, PluginHelpers.MerchantSettings?.Country ?? "England", false, 255, false, false);
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.Country) || !PluginHelpers.MerchantSettings.Country.Equals(newCountry)) && this.AreYouSureYesNo(viewManager, Language.MerchantMenuCountry))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuCountry}\" from \"{PluginHelpers.MerchantSettings.Country}\" to \"{newCountry}\"");
                            merchantSettings.Country = newCountry;
                        }
                        break;

                    case 10008:
                        string newRegion = viewManager.ShowKeyboard(Language.MerchantMenuRegion, PluginHelpers.MerchantSettings?.Region ?? string.Empty, false, 255, false, false);
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.Region) || !PluginHelpers.MerchantSettings.Region.Equals(newRegion)) && this.AreYouSureYesNo(viewManager, Language.MerchantMenuRegion))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuRegion}\" from \"{PluginHelpers.MerchantSettings.Region}\" to \"{newRegion}\"");
                            merchantSettings.Region = newRegion;
                        }
                        break;

                    case 10009:
                        // Postal code follows the same change-and-confirm rule as the other text
                        // fields, with an empty suggestion when none is stored.
                        string newPostalCode = viewManager.ShowKeyboard(Language.MerchantMenuPostalCode, PluginHelpers.MerchantSettings?.PostalCode ?? string.Empty, false, 10, false, false);
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.PostalCode) || !PluginHelpers.MerchantSettings.PostalCode.Equals(newPostalCode)) && this.AreYouSureYesNo(viewManager, Language.MerchantMenuPostalCode))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuPostalCode}\" from \"{PluginHelpers.MerchantSettings.PostalCode}\" to \"{newPostalCode}\"");
                            merchantSettings.PostalCode = newPostalCode;
                        }
                        break;

                    case 10010:
                        string newLocality = viewManager.ShowKeyboard(Language.MerchantMenuLocality, PluginHelpers.MerchantSettings?.Locality ?? string.Empty, false, 50, false, false);
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.Locality) || !PluginHelpers.MerchantSettings.Locality.Equals(newLocality)) && this.AreYouSureYesNo(viewManager, Language.MerchantMenuLocality))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuLocality}\" from \"{PluginHelpers.MerchantSettings.Locality}\" to \"{newLocality}\"");
                            merchantSettings.Locality = newLocality;
                        }
                        break;

                    case 10011:
                        // Falls back to the host restaurant's address as the suggested value.
                        string newStreetAddress = viewManager.ShowKeyboard(Language.MerchantMenuStreetAddress, PluginHelpers.MerchantSettings?.StreetAddress ?? PluginContext.Operations.GetHostRestaurant().Address, false, 255, false, false);
                        if ((string.IsNullOrEmpty(PluginHelpers.MerchantSettings.StreetAddress) || !PluginHelpers.MerchantSettings.StreetAddress.Equals(newStreetAddress)) && this.AreYouSureYesNo(viewManager, Language.MerchantMenuStreetAddress))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuStreetAddress}\" from \"{PluginHelpers.MerchantSettings.StreetAddress}\" to \"{newStreetAddress}\"");
                            merchantSettings.StreetAddress = newStreetAddress;
                        }
                        break;

                    case 10012:
                        // Fixed set of currency codes on offer; the chosen code is stored as one
                        // of these strings.
                        List<string> currencyList = new List<string>()
                        {
                            "AUD",
                            "BYN",
                            "CAD",
                            "CHF",
                            "CZK",
                            "DKK",
                            "EUR",
                            "GBP",
                            "GEL",
                            "JPY",
                            "NOK",
                            "PLN",
                            "RSD",
                            "RUB",
                            "SEK",
                            "TRY",
                            "UAH",
                            "USD"
                        };
                        // Starts the chooser on the stored currency, or on GBP (index 7) when none
                        // is set; a stored code missing from the list gives -1.
                        int currencyIndex = currencyList.IndexOf(PluginHelpers.MerchantSettings?.Currency ?? "GBP");
                        // While no currency is stored, a negative result reopens the chooser, so
                        // the user must pick one before leaving.
                        do
                        {
                            currencyIndex = viewManager.ShowChooserPopup(Language.MerchantMenuCurrency, currencyList, currencyIndex);
                        }
                        while (currencyIndex < 0 && string.IsNullOrEmpty(PluginHelpers.MerchantSettings.Currency));
                        // With a currency already stored, a negative result is replaced by that
                        // currency's index, which then matches the stored code so the next check
                        // makes no change.
                        if (currencyIndex < 0 && !string.IsNullOrEmpty(PluginHelpers.MerchantSettings.Currency))
                            currencyIndex = currencyList.IndexOf(PluginHelpers.MerchantSettings?.Currency ?? "GBP");
                        // Requires a valid index, then asks for confirmation only if the pick
                        // differs from the stored code or none is stored. For example, with "EUR"
                        // stored, picking index 17 ("USD") prompts and then sets "USD".
                        if (currencyIndex >= 0 && (string.IsNullOrEmpty(PluginHelpers.MerchantSettings.Currency) || !PluginHelpers.MerchantSettings.Currency.Equals(currencyList[currencyIndex])) && AreYouSureYesNo(viewManager, Language.MerchantMenuCurrency))
                        {
                            PluginContext.Log.Info($"User {PluginHelpers.CurrentUser} changed \"{Language.MerchantMenuCurrency}\" from \"{PluginHelpers.MerchantSettings.Currency}\" to \"{currencyList[currencyIndex]}\"");
                            merchantSettings.Currency = currencyList[currencyIndex];
                        }
                        break;
                }
                // Saves the copy after every pass, whether or not a field changed, including the
                // final pass where the chooser was closed.
                PopularSettingsFactory.Save(merchantSettings);
            }
            while (buttonChoose != null);
        }
        
    }
}
