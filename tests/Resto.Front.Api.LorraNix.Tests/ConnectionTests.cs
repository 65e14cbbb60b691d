/*
 * Checks that a login the server refuses and a server that cannot be reached each end up as an
 * error message line in FrontOutput, while the order command still returns normally.
 */
using Xunit;

namespace Resto.Front.Api.LorraNix.Tests
{
    public class ConnectionTests : PluginTest
    {
        [Fact]
        public void WrongCredentialsAreLoggedAndShownNotThrown()
        {
            // The server only accepts ClientId, so storing this other id makes oauth/token answer
            // 401.
            Start(clientId: "somebody-else");

            Host.Execute("order " + System.IO.Path.Combine(Orders, "sample-order.json"));

            Assert.Empty(Transactions);
            Assert.Contains("[ERROR MESSAGE] NormeRo Service: NormeRo answered 401 to oauth/token: 401 Unauthorized", FrontOutput.ToString());
        }

        [Fact]
        public void StoppedServerIsLoggedAndShownNotThrown()
        {
            // The server is stopped before Start, so nothing listens at TestHostUrl.
            NormeRo.Dispose();

            Start();
            Host.Execute("order " + System.IO.Path.Combine(Orders, "sample-order.json"));

            Assert.Contains("[ERROR MESSAGE] NormeRo Service: NormeRo can't be reached at", FrontOutput.ToString());
        }
    }
}
