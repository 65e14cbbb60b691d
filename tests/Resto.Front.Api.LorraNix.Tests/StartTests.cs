/*
 * Checks that the started plugin adds its button, subscribes and gets a token, and that disposing
 * it removes the button and subscriptions.
 */
using Xunit;

namespace Resto.Front.Api.LorraNix.Tests
{
    public class StartTests : PluginTest
    {
        [Fact]
        public void PluginAddsItsButtonSubscribesAndAuthenticatesThenDisposeUndoesIt()
        {
            Start();

            Assert.Contains("NormeRo Service", Host.Buttons);
            Assert.True(Host.HasSubscribers);
            Assert.Contains($"token granted to client \"{ClientId}\"", NormeRoOutput.ToString());

            Host.Plugin.Dispose();

            Assert.Empty(Host.Buttons);
            Assert.False(Host.HasSubscribers);
        }
    }
}
