/*
 * Builds the form-style body of a client-credentials token request from the client id and secret
 * in the plugin's isolated settings.
 */
namespace Resto.Front.Api.LorraNix.JSON.Requests
{
    internal static class Token
    {
        public static string Request()
        {
            return "grant_type=client_credentials" +
                    "&client_id=" + PluginHelpers.IsolatedSettings.ClientId +
                    "&client_secret=" + PluginHelpers.IsolatedSettings.ClientSecret;
        }
    }
}
