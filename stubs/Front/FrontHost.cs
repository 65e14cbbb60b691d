// Stand-in for iikoFront: the host services that the plugin reaches through PluginContext.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Front
{
    public sealed class FrontHost : IOperationService, INotificationService, ILog, IIntegrationService, IReceiptPrinter
    {
        private readonly string configsDirectory;
        private readonly TextWriter output;
        private readonly FrontData data;
        private readonly Dictionary<string, Action<(IViewManager vm, IReceiptPrinter printer)>> buttons = new Dictionary<string, Action<(IViewManager vm, IReceiptPrinter printer)>>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<(IOrder order, IViewManager vm)> beforeDeleteOrder = new Subject<(IOrder order, IViewManager vm)>();

        public FrontHost(string configsDirectory, TextReader input, TextWriter output)
        {
            this.configsDirectory = Path.GetFullPath(configsDirectory);
            Directory.CreateDirectory(this.configsDirectory);
            this.output = output;
            ViewManager = new ConsoleViewManager(input, output);
            data = OrderFile.Read<FrontData>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "front.json"));
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Log = this;
            PluginContext.Integration = this;
        }

        public ConsoleViewManager ViewManager { get; }

        public IFrontPlugin Plugin { get; private set; }

        public void LoadPlugin(string pluginDll)
        {
            CreatePlugin(Assembly.LoadFrom(pluginDll));
        }

        /// <summary>Creates the assembly's IFrontPlugin class, as iikoFront does.</summary>
        public void CreatePlugin(Assembly pluginAssembly)
        {
            var pluginType = pluginAssembly.GetTypes().Single(t => t.IsClass && !t.IsAbstract && typeof(IFrontPlugin).IsAssignableFrom(t));
            Plugin = (IFrontPlugin)Activator.CreateInstance(pluginType);
        }

        /// <returns>false once the command is quit</returns>
        public bool Execute(string commandLine)
        {
            string[] parts = commandLine.Trim().Split(new[] { ' ' }, 2);
            switch (parts[0])
            {
                case "menu":
                    if (buttons.TryGetValue("NormeRo Service", out var button))
                        button((ViewManager, this));
                    else
                        output.WriteLine("No \"NormeRo Service\" button in the plugins menu.");
                    break;
                case "order" when parts.Length == 2:
                    orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(OrderFile.Read<Order>(parts[1])));
                    break;
                case "delete" when parts.Length == 2:
                    beforeDeleteOrder.OnNext((OrderFile.Read<Order>(parts[1]), ViewManager));
                    break;
                case "quit":
                    return false;
                case "":
                    break;
                default:
                    output.WriteLine("Commands: menu | order FILE | delete FILE | quit");
                    break;
            }
            return true;
        }

        public IReadOnlyCollection<string> Buttons => buttons.Keys;

        public bool HasSubscribers => orderChanged.HasObservers && beforeDeleteOrder.HasObservers;

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;

        public IObservable<(IOrder order, IViewManager vm)> BeforeDeleteOrder => beforeDeleteOrder;

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback)
        {
            buttons.Add(caption, callback);
            return Disposable.Create(() => buttons.Remove(caption));
        }

        /// <summary>
        /// Only prints the message to the console, unlike iikoFront, which shows it to the staff on
        /// the terminal's screen.
        /// </summary>
        public void AddErrorMessage(string message, string source) => output.WriteLine($"[ERROR MESSAGE] {source}: {message}");

        public void AddWarningMessage(string message, string source) => output.WriteLine($"[WARNING MESSAGE] {source}: {message}");

        public IRestaurant GetHostRestaurant() => data.Restaurant;

        public ITerminal GetHostTerminal() => data.Terminal;

        public IEnumerable<IPointOfSale> GetHostTerminalPointsOfSale() => data.PointsOfSale;

        /// <summary>A newly started host holds no orders yet: they come from the order commands.</summary>
        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed) => new IOrder[0];

        public IUser GetCurrentUser() => data.User;

        public IReceiptPrinter TryGetReceiptChequePrinter(bool allowUserChoice) => this;

        /// <summary>
        /// These four log methods write to the console, unlike iikoFront, which writes a plugin's
        /// log to that plugin's log file.
        /// </summary>
        public void Debug(string message) => output.WriteLine($"[DEBUG] {message}");

        public void Info(string message) => output.WriteLine($"[INFO] {message}");

        public void Warn(string message) => output.WriteLine($"[WARN] {message}");

        public void Error(string message) => output.WriteLine($"[ERROR] {message}");

        public string GetConfigsDirectoryPath() => configsDirectory;

        private sealed class FrontData
        {
            [JsonProperty(Required = Required.Always)]
            public IdEntity Terminal { get; set; }
            public List<IdEntity> PointsOfSale { get; set; } = new List<IdEntity>();
            public Restaurant Restaurant { get; set; }
            public User User { get; set; }
        }
    }

    public sealed class IdEntity : ITerminal, IPointOfSale
    {
        public Guid Id { get; set; }
    }

    public sealed class Restaurant : IRestaurant
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string CrmId { get; set; }
    }

    public sealed class User : IUser
    {
        public string Name { get; set; }
    }
}
