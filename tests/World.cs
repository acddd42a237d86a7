using System;
using System.IO;
using System.Linq;
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using System.Net;
using System.Net.Http;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The catalog stand-in runs in the test process and the process's default proxy points at it,
    /// so the app's own URLs reach it. Each session gets a fresh persistentDataPath.
    /// </summary>
    public static class World
    {
        public const string Demo = "http://data.catalog-host.example/demo/";
        public static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");

        private static CatalogServer _server;
        private static int _port;

        public static CatalogServer Server
        {
            get
            {
                if (_server == null)
                {
                    _server = new CatalogServer();
                    _port = _server.Start();
                }
                UseProxy(_port);
                return _server;
            }
        }

        public static void UseProxy(int port)
        {
            var proxy = new WebProxy("http://127.0.0.1:" + port);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
        }

        public static string NewDataPath()
        {
            var dir = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Host.SetPersistentDataPath(dir);
            return dir;
        }

        public static Session NewSession()
        {
            _ = Server;
            NewDataPath();
            return new Session();
        }

        /// <summary>
        /// A catalog stand-in of its own, answering from the given data folder, for the cases the
        /// demo data doesn't hold; the proxy points at it until the next session.
        /// </summary>
        public static CatalogServer ServeFrom(string dataFolder)
        {
            var server = new CatalogServer(dataFolder);
            UseProxy(server.Start());
            return server;
        }

        /// <summary>
        /// Runs frames until done, at most for the given time.
        /// </summary>
        public static bool Await(Func<bool> done, int milliseconds = 10000)
        {
            return Session.WaitUntil(done, milliseconds);
        }

        /// <summary>
        /// Taps each control in turn, waiting after each until nothing loads.
        /// </summary>
        public static void Tap(this Session session, params string[] labels)
        {
            foreach (var label in labels)
            {
                session.Execute("tap " + label);
                session.Wait();
            }
        }

        /// <summary>
        /// What the action writes to the console.
        /// </summary>
        public static string ConsoleOutput(Action action)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public static Session WithTable()
        {
            var session = NewSession();
            session.Tap("Catalog", "Furniture", "Table");
            var article = (IMenuItem)session.Scene.LeftMenu.Menu().Menu.SelectedItem;
            Session.WaitUntil(() => article.SubItemsStatus == ESubItemsStatus.Loaded);
            return session;
        }

        public static CircleMenuController Menu(this GameObject menu)
        {
            return menu.GetComponent<CircleMenuController>();
        }

        /// <summary>
        /// The names of the items the ring shows.
        /// </summary>
        public static string[] Ring(this Session session, GameObject menu)
        {
            return menu.Menu().Menu.GetMenuItems()
                .Where(i => i.GameObject != null && i.GameObject.activeInHierarchy)
                .Select(i => i.Name).ToArray();
        }
    }

    public sealed class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
