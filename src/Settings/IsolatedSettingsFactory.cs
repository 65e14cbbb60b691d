/*
 * Keeps PluginIsolatedSettings in a machine-wide isolated storage file for this assembly, as JSON
 * passed through StringCipher with a fixed second argument on write and read. Load resets
 * PluginHelpers.IsolatedSettings to an empty instance, then replaces it with the file's content
 * when the file exists, and returns true only when both ClientId and ClientSecret are non-empty.
 * Save updates PluginHelpers.IsolatedSettings before touching the file, so the in-memory value
 * changes even when writing fails.
 */
using Resto.Front.Api.LorraNix.Resource;
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Resto.Front.Api.LorraNix.Settings
{
    internal static class IsolatedSettingsFactory
    {
        #region static

        private static readonly string isolatedFileName = "NormeRo Service_ClientData.conf";
        #endregion
        #region public methods

        internal static bool Load()
        {
            bool success = false;

            // Set PluginIsolatedSettings empty value
            PluginHelpers.IsolatedSettings = new PluginIsolatedSettings();

            using IsolatedStorageFile isolatedStore = IsolatedStorageFile.GetMachineStoreForAssembly();
            // GetFileNames with the exact name returns an empty array when the file is absent;
            // Load then returns false, leaving the empty settings set above.
            if (isolatedStore.GetFileNames(isolatedFileName).Length > 0)
            {
                PluginHelpers.LogDebug("Isolated file " + isolatedFileName + " found.");
                using (IsolatedStorageFileStream isolatedStream = new IsolatedStorageFileStream(isolatedFileName, FileMode.Open, isolatedStore))
                {
                    PluginHelpers.LogDebug("Isolated file " + isolatedFileName + " opened.");
                    using (StreamReader reader = new StreamReader(isolatedStream))
                    {
                        try
                        {
                            PluginHelpers.LogDebug(Language.TryToReadData);
                            // A decryption or JSON error jumps to the catch before assignment, so
                            // the empty instance stays. If the text deserializes to null,
                            // IsolatedSettings becomes null, and the ?. checks below treat that as
                            // missing credentials.
                            PluginHelpers.IsolatedSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<PluginIsolatedSettings>(StringCipher.Decrypt(reader.ReadToEnd(), "NormeRo Service"));
                            PluginHelpers.LogDebug(Language.ConfigurationReadSuccessful);
                            // For example, ClientId "abc" with an empty ClientSecret returns false
                            // even though the file was read.
                            if (string.IsNullOrEmpty(PluginHelpers.IsolatedSettings?.ClientId ?? string.Empty)
                             || string.IsNullOrEmpty(PluginHelpers.IsolatedSettings?.ClientSecret ?? string.Empty))
                            {
                                success = false;
                            }
                            else
                            {
                                success = true;
                            }
                        }
                        catch (Exception e)
                        {
                            PluginContext.Log.Error($"{Language.ConfigurationReadUnsuccessfulRead}: {e.Message}");
                            success = false;
                        }
                    }
                }
            }
            return success;
        }

        internal static bool Save(PluginIsolatedSettings pluginIsolatedSettings)
        {
            bool success = false;

            if (pluginIsolatedSettings != null)
            {
                try
                {
                    // Assigned before the write, so a failed write still leaves the new values in
                    // memory.
                    PluginHelpers.IsolatedSettings = new PluginIsolatedSettings(pluginIsolatedSettings);

                    using (IsolatedStorageFile isolatedStore = IsolatedStorageFile.GetMachineStoreForAssembly())
                    {
                        string ser = Newtonsoft.Json.JsonConvert.SerializeObject(pluginIsolatedSettings);
                        // FileMode.Create truncates an existing file, so the old content is
                        // replaced rather than appended to.
                        using (IsolatedStorageFileStream isolatedStream = new IsolatedStorageFileStream(isolatedFileName, FileMode.Create, isolatedStore))
                        {
                            PluginHelpers.LogDebug("Isolated file " + isolatedFileName + " created.");
                            using (StreamWriter writer = new StreamWriter(isolatedStream))
                            {
                                writer.WriteLine(StringCipher.Encrypt(ser, "NormeRo Service"));
                            }
                        }
                        PluginContext.Log.Info(Language.IsolatedDataHasBeenSaved);
                    }
                    success = true;
                    
                }
                catch (Exception)
                {
                    // The exception is dropped here, unlike in Load, so only this generic message
                    // reaches the log.
                    PluginContext.Log.Error(Language.IsolatedDataHasnTSaved);
                    success = false;
                }
            }
            else
            {
                // A null argument leaves PluginHelpers.IsolatedSettings unchanged.
                PluginContext.Log.Error(Language.PluginIsolatedSettingsNotFoundDonTForgetConfigureClientIdAndClientSecure);
                success = false;
            }
            return success;
        }
        #endregion
    }
}
