/*
 * Starts one TradeServer.Program server per test collection on a free loopback port over the
 * obtario_test database, and points ServiceClient at it. Before each test, ServerTests drops the
 * old view models, reloads schema.sql and builds new view models. Parallel runs are turned off
 * because every test shares that database, the static ServiceClient.BaseUrl and the
 * ViewModelLocator singleton.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Torvavan.Common;
using Torvavan.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torvavan.Tests
{
    /// <summary>
    /// The stand-in server in-process on a free loopback port, over the test database.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const string Db = "Server=localhost;Database=obtario_test;User ID=obtario;Password=obtario";
        public string BaseUrl { get; }
        private readonly WebApplication app;

        public ServerFixture()
        {
            // Port 0 lets the operating system choose a free port. The listener is stopped before
            // the server starts so the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = $"http://localhost:{port}/";
            app = TradeServer.Program.Create(new[] { "--urls=" + BaseUrl, "--Db=" + Db });
            app.Start();
            // Set only after the server has started, so the first client call already has
            // somewhere to go.
            ServiceClient.BaseUrl = BaseUrl;
        }

        /// <summary>
        /// Stops the server once, when the whole collection has finished.
        /// </summary>
        public void Dispose() => app.StopAsync().Wait();
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>
    /// Each test starts on a freshly loaded schema with fresh view models.
    /// </summary>
    [Collection("server")]
    public abstract class ServerTests
    {
        /// <summary>
        /// Login names of the seeded users; Login signs each of them in with the same password.
        /// </summary>
        protected const string Agent = "13800000001", Customer = "13800000002", SubAgent = "15800000003", Loner = "13500000004";
        protected readonly ServerFixture Server;

        protected ServerTests(ServerFixture server)
        {
            Server = server;
            // Old view models are cleaned up before the reload, and new ones are created only
            // after it, so no test sees state or balances left by another.
            ViewModelLocator.Cleanup();
            TradeServer.Program.LoadSchema(ServerFixture.Db);
            ViewModelLocator.Reset();
        }

        protected static ViewModelLocator Vm => ViewModelLocator.Instance;

        protected static void Login(string loginName)
        {
            Vm.UserVM.Login(loginName, "123456");
            Assert.NotNull(Vm.UserVM.User);
        }
    }
}
