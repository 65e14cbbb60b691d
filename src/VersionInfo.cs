/*
 * Groups build and product metadata as compile-time constants. Title reuses ProductName, so
 * changing the product name changes the title too. The nested Product and SDK structs each keep
 * their own file version string, and, being const, all these values are fixed when the assembly is
 * compiled.
 */
namespace Resto.Front.Api.LorraNix
{
    internal struct VersionInfo
    {
        internal const string VersionDB = "002";

        internal const string Title = ProductName;
        internal const string Company = "braratro";
        internal const string Copyright = "© braratro, 2021";
        internal const string ProductName = "Resto.Front.Api.LorraNix";
        internal const string SpecialBuild = "";
        internal const string ProductConfiguration = "";
        internal const string ProductCode = "IP-20210401NORMERO";
        internal const string ProductUrl = "";
        internal const string ProductEmail = "";
        internal const string ProductVendor = "";
        internal const string ProductDescription = "Plugin to integration braratro with NormeRo";

        internal struct Product
        {
            internal const string FileVersion = "01.21";
        }
        internal struct SDK
        {
            internal const string FileVersion = "05.291";
        }
    }
}
