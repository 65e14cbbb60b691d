/*
 * Gives each order a new random transaction id and remembers the latest one per order in a JSON
 * file in the configs directory. The constructor loads that file once, AddOrder rewrites the whole
 * file after every change, and GetLastFluxId reads only the in-memory map, so an id whose save
 * failed still works until restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Resto.Front.Api.LorraNix
{
    /// <summary>
    /// The NormeRo transaction id last sent for each order, kept in FluxOrders.json beside ClientData.conf
    /// </summary>
    internal sealed class FluxOrders
    {
        private readonly string fileName = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), "FluxOrders.json");
        private readonly Dictionary<Guid, Guid> lastFluxIds = new Dictionary<Guid, Guid>();

        public FluxOrders()
        {
            if (!File.Exists(fileName))
                return;
            try
            {
                // A file holding the JSON literal null deserializes to null, so the ?? keeps the
                // empty map.
                lastFluxIds = JsonConvert.DeserializeObject<Dictionary<Guid, Guid>>(File.ReadAllText(fileName)) ?? lastFluxIds;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{fileName} can't be read: {e.Message}");
            }
        }

        internal Guid AddOrder(Guid orderId)
        {
            var fluxId = Guid.NewGuid();
            // The indexer overwrites any earlier id stored for the same order.
            lastFluxIds[orderId] = fluxId;
            try
            {
                File.WriteAllText(fileName, JsonConvert.SerializeObject(lastFluxIds));
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{fileName} can't be saved: {e.Message}");
            }
            return fluxId;
        }

        internal Guid? GetLastFluxId(Guid orderId)
        {
            return lastFluxIds.TryGetValue(orderId, out var fluxId) ? fluxId : (Guid?)null;
        }
    }
}
