/*
 * Gives each test a clean configs folder for this process, a local NormeRo server that accepts
 * ClientId and ClientSecret, and a ClientData.conf whose test host URL points at that server.
 * Tests call Start to create the FrontHost and plugin, may call Restart to rebuild them from saved
 * state, and read results through Transactions, Settings and FrontOutput. The folder and the
 * static isolated settings are shared by the whole process, so the assembly attribute makes tests
 * run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Front;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NormeRo;
using Resto.Front.Api.LorraNix.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.LorraNix.Tests
{
    /// <summary>
    /// The plugin created by the iikoFront stand-in, with a fresh configs folder, talking to a NormeRo stand-in on a free port
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected const string ClientId = "test-client";
        protected const string ClientSecret = "test-secret";
        /// <summary>
        /// The folder is named by process id, so test runs in separate processes use separate
        /// folders.
        /// </summary>
        protected static readonly string ConfigsDirectory = Path.Combine(Path.GetTempPath(), "lorranix-tests-" + Process.GetCurrentProcess().Id);
        protected static readonly string Orders = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Orders");
        protected readonly int Port = FreePort();
        protected readonly StringWriter NormeRoOutput = new StringWriter();
        protected readonly NormeRoServer NormeRo;
        protected StringWriter FrontOutput;
        protected FrontHost Host;

        protected PluginTest()
        {
            if (Directory.Exists(ConfigsDirectory))
                Directory.Delete(ConfigsDirectory, true);
            Directory.CreateDirectory(ConfigsDirectory);
            // TextWriter.Synchronized locks each write, so output the server writes from other
            // threads does not interleave.
            NormeRo = new NormeRoServer(Port, ClientId, ClientSecret, TextWriter.Synchronized(NormeRoOutput));
            // TestHost true sends the plugin to the local server, and LiveHostUrl points at port
            // 1.
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(new
            {
                MerchantId = "M-1",
                StoreId = "S-1",
                Currency = "GBP",
                TestHost = true,
                TestHostUrl = $"http://127.0.0.1:{Port}",
                LiveHostUrl = "http://127.0.0.1:1",
            }));
        }

        protected static string ConfigPath => Path.Combine(ConfigsDirectory, "ClientData.conf");

        /// <summary>Starts the iikoFront stand-in with the plugin, the client credentials stored, and the given answers to its popups.</summary>
        protected void Start(string answers = "", string clientId = ClientId)
        {
            Host = new FrontHost(ConfigsDirectory, new StringReader(answers), FrontOutput = new StringWriter());
            // Credentials are saved before CreatePlugin, so the starting plugin can already ask
            // for a token.
            IsolatedSettingsFactory.Save(new PluginIsolatedSettings { ClientId = clientId, ClientSecret = ClientSecret });
            Host.CreatePlugin(typeof(NormeRoPlugin).Assembly);
        }

        /// <summary>Ends the iikoFront stand-in and starts it again with what the plugin saved.</summary>
        protected void Restart()
        {
            Host.Plugin.Dispose();
            // Nothing is saved here, so the new plugin sees only what the previous one stored.
            Host = new FrontHost(ConfigsDirectory, new StringReader(""), FrontOutput = new StringWriter());
            Host.CreatePlugin(typeof(NormeRoPlugin).Assembly);
        }

        /// <summary>The transactions that the NormeRo stand-in accepted</summary>
        protected JObject[] Transactions => NormeRoOutput.ToString().Split('\n').Where(l => l.StartsWith("{")).Select(JObject.Parse).ToArray();

        /// <summary>
        /// Re-reads the file on each access, so tests keep it in a local before making several
        /// lookups.
        /// </summary>
        protected static JObject Settings => JObject.Parse(File.ReadAllText(ConfigPath));

        public void Dispose()
        {
            // Uses null-conditionals because a test may end before Start has created Host.
            Host?.Plugin?.Dispose();
            NormeRo.Dispose();
        }

        private static int FreePort()
        {
            // Port 0 makes the OS choose a free loopback port, which is read and then released for
            // the server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
