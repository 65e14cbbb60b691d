/*
 * Holds the plugin's display name as a single compile-time constant.
 */
namespace Resto.Front.Api.LorraNix
{
    internal static class Name
    {
        internal const string PluginName = "NormeRo Service";
    }
}
