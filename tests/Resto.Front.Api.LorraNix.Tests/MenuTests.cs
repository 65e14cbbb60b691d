/*
 * Drives the plugin's settings menu by feeding Host a script of popup answers, then checks the
 * saved ClientData.conf, the isolated credentials or the messages in FrontOutput. The first answer
 * picks the submenu: 1 for merchant data, 2 for client credentials and 3 for additional
 * parameters.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Resto.Front.Api.LorraNix.Settings;
using Xunit;

namespace Resto.Front.Api.LorraNix.Tests
{
    public class MenuTests : PluginTest
    {
        /// <summary>
        /// Puts one answer on each line and ends with a newline, so Answers("1", "") gives "1\n\n".
        /// </summary>
        private static string Answers(params string[] lines) => string.Join("\n", lines) + "\n";

        [Fact]
        public void MerchantMenuSavesEachConfirmedChangeAndShowsItAgain()
        {
            // North and 181 are both refused as latitudes, so exactly two error popups are
            // expected before 51.5074 is taken. Bistro is declined with n, so StoreName stays
            // empty, and entry 7 under item 12 must leave Currency as EUR.
            Start(Answers("1",
                "2", "M-77", "y",
                "4", "Bistro", "n",
                "5", "north", "181", "51.5074", "y",
                "12", "7", "y",
                "1", ""));

            Host.Execute("menu");

            var settings = Settings;
            Assert.Equal("M-77", (string)settings["MerchantId"]);
            Assert.Equal("", (string)settings["StoreName"]);
            Assert.Equal(51.5074m, (decimal)settings["Latitude"]);
            Assert.Equal("EUR", (string)settings["Currency"]);
            string output = FrontOutput.ToString();
            Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("[ERROR POPUP]")));
            // The 400 characters before the last Close must show M-77, so the menu shows the saved
            // value again.
            Assert.Contains("M-77", output.Substring(output.LastIndexOf("[Close]") - 400));
        }

        [Fact]
        public void EmptyClientDataConfIsReportedAndTheMerchantMenuStillSavesAChange()
        {
            // An empty config must give an ERR message and still let the merchant id be written.
            System.IO.File.WriteAllText(ConfigPath, "");
            Start(Answers("1", "2", "M-9", "y", "", ""));

            Host.Execute("menu");

            Assert.Equal("M-9", (string)Settings["MerchantId"]);
            Assert.Contains("[ERROR MESSAGE] NormeRo Service: ERR -", FrontOutput.ToString());
        }

        [Fact]
        public void ClientMenuKeepsTheCredentialsEncryptedAcrossARestart()
        {
            Start(Answers("2", "2", "new-client", "y", "3", "new-secret", "y", "1", "", ""));

            Host.Execute("menu");
            string output = FrontOutput.ToString();
            Restart();

            // Restart does not save credentials again, so these values come only from what the
            // plugin stored.
            Assert.True(IsolatedSettingsFactory.Load());
            Assert.Equal("new-client", PluginHelpers.IsolatedSettings.ClientId);
            Assert.Equal("new-secret", PluginHelpers.IsolatedSettings.ClientSecret);
            // Two encryptions of the same text must differ, hide the plaintext inside the Base64
            // and still decrypt with the key NormeRo Service.
            string first = StringCipher.Encrypt("new-secret", "NormeRo Service"), second = StringCipher.Encrypt("new-secret", "NormeRo Service");
            Assert.NotEqual(first, second);
            Assert.DoesNotContain("new-secret", Encoding.UTF8.GetString(System.Convert.FromBase64String(first)));
            Assert.Equal("new-secret", StringCipher.Decrypt(second, "NormeRo Service"));
            using (var sha256 = SHA256.Create())
            {
                // Lowercase hex SHA-256 of the id followed by the secret, here of
                // new-clientnew-secret, which the menu output must contain.
                string hash = string.Concat(sha256.ComputeHash(Encoding.UTF8.GetBytes("new-clientnew-secret")).Select(b => b.ToString("x2")));
                Assert.Contains(hash, output);
            }
        }

        [Fact]
        public void AdditionalParametersToggleHostAndDebugModeAndSetTheTimeout()
        {
            // The written config has TestHost true, so answer 1 must turn it false and answer 2
            // must leave DebugMode true; answer 3 then takes 40 as TimeOut.
            Start(Answers("3", "1", "2", "3", "40", "", ""));

            Host.Execute("menu");

            var settings = Settings;
            Assert.False((bool)settings["TestHost"]);
            Assert.True((bool)settings["DebugMode"]);
            Assert.Equal(40, (int)settings["TimeOut"]);
            Assert.Contains("[WARNING MESSAGE] NormeRo Service: You just now changing host communication!", FrontOutput.ToString());
        }
    }
}
