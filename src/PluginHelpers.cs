using Newtonsoft.Json;
using Resto.Front.Api.LorraNix.Settings;

namespace Resto.Front.Api.LorraNix
{
    internal static class PluginHelpers
    {
        internal static PopularSettings MerchantSettings { get; set; }

        internal static PluginIsolatedSettings IsolatedSettings { get; set; }

        internal static FluxOrders FluxOrders { get; set; }

        internal static string CurrentUser => PluginContext.Operations.GetCurrentUser()?.Name;

        /// <summary>
        /// Writes the message to the log only while debug mode is on, at debug level when <paramref name="debugLevel"/> is set, otherwise at info level
        /// </summary>
        internal static void LogDebug(string message, bool debugLevel = false)
        {
            if (MerchantSettings?.DebugMode != true)
                return;
            if (debugLevel)
                PluginContext.Log.Debug(message);
            else
                PluginContext.Log.Info(message);
        }

        internal static void WriteLog(object data)
        {
            LogDebug(JsonConvert.SerializeObject(data), true);
        }
    }
}
