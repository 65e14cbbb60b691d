/*
 * Reads and writes PopularSettings as plain UTF-8 JSON in ClientData.conf under the integration's
 * configs directory. Load keeps the result in PluginHelpers.MerchantSettings. Neither method
 * returns a status; each failure is logged and also shown through Operations.AddErrorMessage.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Resto.Front.Api.LorraNix.Resource;

namespace Resto.Front.Api.LorraNix.Settings
{
    internal static class PopularSettingsFactory
    {
        #region public methods
        /// <summary>
        /// Evaluated when the class is first used, so PluginContext.Integration must be set before
        /// Load or Save runs.
        /// </summary>
        private static readonly string configFileName = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), "ClientData.conf");
        internal static void Load()
        {
            // Defaults are set first, so a missing or unreadable file leaves Country "UK",
            // Currency "GBP" and TimeOut 15.
            PluginHelpers.MerchantSettings = new PopularSettings();

            if (File.Exists(configFileName))
            {
                try
                {
                    // A file holding only "null" deserializes to null; throwing turns it into the
                    // read error below and keeps the defaults instead of a null MerchantSettings.
                    PluginHelpers.MerchantSettings = JsonConvert.DeserializeObject<PopularSettings>(System.IO.File.ReadAllText(configFileName)) ?? throw new JsonException("ClientData.conf is empty");
                    PluginHelpers.LogDebug(Language.OK_MerchantConfigurationLoadSuccessfull);
                    PluginContext.Log.Info("Plugin configuration loaded.");
                }
                catch (Exception)
                {
                    PluginContext.Log.Error(Language.EM_MerchantConfigurationCanTBeReadPleaseReConfigure);
                    PluginContext.Operations.AddErrorMessage(Language.EM_MerchantConfigurationCanTBeReadPleaseReConfigure, Name.PluginName);
                }
            }
        }

        internal static void Save(PopularSettings pluginSettings)
        {
            if (pluginSettings != null)
            {
                try
                {
                    // Serialization MerchantSettings
                    string ser = JsonConvert.SerializeObject(pluginSettings);
                    // Save overwrites the file but does not update PluginHelpers.MerchantSettings.
                    System.IO.File.WriteAllText(configFileName, ser, System.Text.UTF8Encoding.UTF8);
                    PluginHelpers.LogDebug(Language.OK_MerchantConfigurationSavedSuccessfull);
                }
                catch (Exception)
                {
                    PluginContext.Log.Error(Language.EM_MerchantConfigurationCanTBeSaved);
                    PluginContext.Operations.AddErrorMessage(Language.EM_MerchantConfigurationCanTBeSaved, Name.PluginName);
                }
            }
            else
            {
                PluginContext.Log.Error(Language.EM_MerchantConfigurationIsEmptyPleaseConfigure);
                PluginContext.Operations.AddErrorMessage(Language.EM_MerchantConfigurationIsEmptyPleaseConfigure, Name.PluginName);
            }
        }
        #endregion
    }
}
