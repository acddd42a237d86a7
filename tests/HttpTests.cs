/*
 * Tests of the HTTP layer: Request, RequestService, RemoteCacheService and both catalog APIs
 * against World's local server, with raw TcpListeners standing in for a silent or stalling peer.
 * Callbacks store into captured locals and World.Await polls until they are set, which
 * synchronises the asynchronous requests with the test thread. Tests that proxy or serve elsewhere
 * read World.Server afterwards, and server request logs are matched with GUID tokens or exact
 * lines so earlier tests' traffic does not count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Scripts.Api.Dorrono360;
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.Lib;
using dorrono.unity.Request;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HttpTests
    {
        /// <summary>
        /// Its public fields match the keys of the thing.json written in
        /// AsyncOfTHandsBackTypedData.
        /// </summary>
        [Serializable]
        public class Thing
        {
            public string name;
            public int count;
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free loopback port. The listener is left started
        /// and handed back, so the caller decides whether it stays silent, answers, or is stopped
        /// so the port refuses connections.
        /// </summary>
        private static int FreePort(out TcpListener listener)
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void RequestServiceReadsTextInChunksAndPostsIntoAFile()
        {
            _ = World.Server;
            var file = Path.Combine(World.NewDataPath(), "lamp.obj");
            Exception error = null;
            Response text = null, saved = null;
            // A 16-byte buffer makes both bodies arrive in many reads. The ??= keeps the first
            // error of the two concurrent requests. The POST's file handler makes saved.Content
            // the file path rather than the body.
            new RequestService().Async(new Request { BufferSize = 16 }.Get(World.Demo + "getCatalogList.php"), (ex, res) => { error ??= ex; text = res; });
            var post = new Request { BufferSize = 16 }.Post(World.Demo + "models/lamp/lamp.obj").Body("a=1")
                .SetResponseContentHandler(new ResponseFileContentHandler(file));
            new RequestService().Async(post, (ex, res) => { error ??= ex; saved = res; });

            Assert.True(World.Await(() => error != null || (text != null && saved != null)));
            Assert.Null(error);
            Assert.Equal(File.ReadAllText(Path.Combine(World.Data, "getCatalogList.json")), text.Content);
            Assert.Equal(file, saved.Content);
            Assert.Equal(File.ReadAllBytes(Path.Combine(World.Data, "models", "lamp", "lamp.obj")), File.ReadAllBytes(file));
            Assert.Contains("POST /demo/models/lamp/lamp.obj", World.Server.Requests);
        }

        [Fact]
        public void RequestServiceGivesUpAfterItsTimeout()
        {
            // The listener is started but never accepts, so no response ever comes; the 300 ms
            // timeout must end it well within 5 s as a WebException with Timeout status.
            World.UseProxy(FreePort(out var silent));
            Exception error = null;
            var clock = Stopwatch.StartNew();
            new RequestService().Async(new Request().Get(World.Demo + "getCatalogList.php").SetTimeout(300), (ex, res) => error = ex);

            Assert.True(World.Await(() => error != null));
            silent.Stop();
            _ = World.Server;
            Assert.True(clock.ElapsedMilliseconds < 5000);
            Assert.Equal(WebExceptionStatus.Timeout, Assert.IsType<WebException>(error).Status);
        }

        [Fact]
        public void RequestServiceGivesUpOnABodyThatStopsMidway()
        {
            World.UseProxy(FreePort(out var stalling));
            TcpClient client = null;
            // Accepts one client, reads its request, then announces 100 bytes but sends only "abc"
            // and keeps the socket open. The request fails with an IOException, not a timeout
            // WebException.
            stalling.BeginAcceptTcpClient(ar =>
            {
                client = stalling.EndAcceptTcpClient(ar);
                client.GetStream().Read(new byte[4096], 0, 4096);
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\nabc");
                client.GetStream().Write(head, 0, head.Length);
            }, null);
            Exception error = null;
            new RequestService().Async(new Request().Get(World.Demo + "getCatalogList.php").SetTimeout(2000), (ex, res) => error = ex);

            Assert.True(World.Await(() => error != null));
            stalling.Stop();
            client.Dispose();
            _ = World.Server;
            Assert.IsAssignableFrom<IOException>(error);
        }

        [Fact]
        public void RequestSyncAndASyncReturnTheBody()
        {
            _ = World.Server;
            var expected = File.ReadAllText(Path.Combine(World.Data, "categories", "chairs.json"));
            Response asyncResponse = null;
            var request = new Request().Get(World.Demo + "getCategory.php?catalog=demo&category=chairs");

            // No Await follows, so the assertion on asyncResponse relies on the ASync callback
            // having run by the time Sync returns.
            request.ASync((ex, res) => asyncResponse = res);

            Assert.Equal(expected, request.Sync().Content);
            Assert.Equal(expected, asyncResponse.Content);
        }

        [Fact]
        public void RequestSyncAndASyncSendTheirMethodAndHeaders()
        {
            _ = World.Server;
            var token = Guid.NewGuid().ToString("N");
            // The fresh token makes the exact log line unique to this test, so a count of 2 means
            // both the async and the sync call sent POST with the header.
            var request = new Request().Post(World.Demo + "getCatalogList.php").Body("a=1").Set("X-Token", token);
            Response asyncResponse = null;

            request.ASync((ex, res) => asyncResponse = res);

            Assert.Equal(asyncResponse.Content, request.Sync().Content);
            Assert.Equal(2, World.Server.Requests.Count(r => r == "POST /demo/getCatalogList.php X-Token: " + token));
        }

        [Fact]
        public void FileDownloadReplacesAnEarlierCopy()
        {
            _ = World.Server;
            var file = Path.Combine(World.NewDataPath(), "wood.png");
            // The target already holds "old". After the download it must equal the served image,
            // and no ".tmpx" file may be left beside it.
            File.WriteAllText(file, "old");
            Exception error = null;
            Response saved = null;
            var request = new Request().Get(World.Demo + "images/wood.png").SetResponseContentHandler(new ResponseFileContentHandler(file));
            new RequestService().Async(request, (ex, res) => { error = ex; saved = res; });

            Assert.True(World.Await(() => error != null || saved != null));
            Assert.Null(error);
            Assert.Equal(File.ReadAllBytes(Path.Combine(World.Data, "images", "wood.png")), File.ReadAllBytes(file));
            Assert.False(File.Exists(file + ".tmpx"));
        }

        [Fact]
        public void WebRequestStateSizesItsBufferByItsRequest()
        {
            // BufferRead is sized by the request's BufferSize, here 16.
            Assert.Equal(16, new WebRequestState(new Request { BufferSize = 16 }).BufferRead.Length);
        }

        [Fact]
        public void RemoteCacheServiceStoresAUrlInAFileAndReusesIt()
        {
            _ = World.Server;
            var cache = new RemoteCacheService(Path.Combine(World.NewDataPath(), "images"));
            // The random query makes the URL unseen before. The second lookup is asserted without
            // waiting, so a cached hit must call back at once with the same path, and the server
            // must have seen one GET.
            var query = Guid.NewGuid().ToString("N");
            var url = World.Demo + "images/wood.png?" + query;
            Exception error = null;
            string first = null, second = null;
            cache.GetCache(url, (ex, file) => { error = ex; first = file; });
            Assert.True(World.Await(() => error != null || first != null));
            cache.GetCache(url, (ex, file) => second = file);

            Assert.Null(error);
            Assert.Equal(File.ReadAllBytes(Path.Combine(World.Data, "images", "wood.png")), File.ReadAllBytes(first));
            Assert.Equal(first, second);
            Assert.Single(World.Server.Requests, r => r.StartsWith("GET /demo/images/wood.png?" + query));
        }

        [Fact]
        public void Dorrono360ApiReadsCatalogsCategoriesAndConfig()
        {
            _ = World.Server;
            var api = new Dorrono360Api { BaseUrl = new Uri("http://data.catalog-host.example/demo") };
            List<Catalog> catalogs = null;
            List<CatalogItem> items = null;
            List<ConfigParam> config = null;
            // The three calls run concurrently; each callback fills its own list and the Await
            // waits for all three.
            api.GetCatalogList((ex, list) => catalogs = list);
            api.GetCatalogItemList("demo", "chairs", (ex, list) => items = list);
            api.GetConfigParamList(World.Demo + "config/table.json", (ex, list) => config = list);

            Assert.True(World.Await(() => catalogs != null && items != null && config != null));
            Assert.Equal(new[] { "furniture", "lighting" }, catalogs.Select(c => c.name));
            Assert.Equal(World.Demo + "models/chair/chair.obj", Assert.Single(items).filename);
            Assert.Equal("wood", Assert.Single(config).@default);
            Assert.Equal(new[] { "wood", "steel" }, config[0].items.Select(i => i.id));
            Assert.Contains("GET /demo/getCategory.php?catalog=demo&category=chairs", World.Server.Requests);
        }

        [Fact]
        public void Dorrono360ApiCoDeliversTheCatalogListInAFrame()
        {
            var session = World.NewSession();
            var api = new Dorrono360ApiCo { BaseUrl = new Uri("http://data.catalog-host.example/demo") };
            List<Catalog> catalogs = null;
            List<CatalogItem> items = null;
            int thread = -1;
            // The coroutines run on MainController. The callback's thread id must equal the test
            // thread's, so results are delivered on the thread that runs frames.
            session.Scene.MainController.StartCoroutine(api.GetCatalogList((ex, list) =>
            {
                catalogs = list;
                thread = Environment.CurrentManagedThreadId;
            }));
            session.Scene.MainController.StartCoroutine(api.GetCatalogItemList("demo", "lighting", (ex, list) => items = list));

            Assert.True(World.Await(() => catalogs != null && items != null));
            Assert.Equal(new[] { "Furniture", "Lighting" }, catalogs.Select(c => c.label));
            Assert.Equal("lamp", Assert.Single(items).name);
            Assert.Equal(Environment.CurrentManagedThreadId, thread);
        }

        [Fact]
        public void MissingFileGivesA404WebException()
        {
            _ = World.Server;
            Exception error = null;
            bool called = false;
            new RequestService().Async(new Request().Get(World.Demo + "models/none.obj"), (ex, res) => { error = ex; called = true; });

            Assert.True(World.Await(() => called));
            // A missing file must surface as a WebException carrying an HttpWebResponse with
            // status 404.
            var response = Assert.IsType<HttpWebResponse>(Assert.IsType<WebException>(error).Response);
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public void GetCachesCallsBackOnceWithEveryFile()
        {
            _ = World.Server;
            var names = Directory.GetFiles(Path.Combine(World.Data, "images")).Select(Path.GetFileName).ToList();
            var urls = new HashSet<string>(names.Select(n => World.Demo + "images/" + n));
            var cache = new RemoteCacheService(Path.Combine(World.NewDataPath(), "batch"));
            int calls = 0;
            Exception error = null;
            Dictionary<string, string> files = null;
            // Interlocked is used because the callback may run on another thread. After the first
            // call, the test waits up to 300 ms more for a second, which must not come. All 8
            // image URLs must map to local copies with identical bytes.
            cache.GetCaches(urls, (ex, result) =>
            {
                Interlocked.Increment(ref calls);
                error = ex;
                files = result;
            });

            Assert.True(World.Await(() => calls > 0));
            World.Await(() => calls > 1, 300);
            Assert.Equal(8, urls.Count);
            Assert.Null(error);
            Assert.Equal(1, calls);
            Assert.Equal(urls.OrderBy(u => u), files.Keys.OrderBy(u => u));
            foreach (var name in names)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(World.Data, "images", name)), File.ReadAllBytes(files[World.Demo + "images/" + name]));
            }
        }

        [Fact]
        public void HeaderAndMiddlewareReachTheServer()
        {
            _ = World.Server;
            var token = Guid.NewGuid().ToString("N");
            Response got = null;
            var request = new Request().Get(World.Demo + "getCatalogList.php").Set("X-Token", token)
                .Use(r => r.Set("X-Via", "middleware-" + token));
            new RequestService().Async(request, (ex, res) => got = res);

            Assert.True(World.Await(() => got != null));
            Assert.Contains(World.Server.Requests, r => r.Contains("X-Token: " + token) && r.Contains("X-Via: middleware-" + token));
        }

        [Fact]
        public void AsyncOfTHandsBackTypedData()
        {
            // A folder server hands out thing.json, and Async<Thing> must deserialize it into name
            // "lamp" and count 3.
            var folder = Path.Combine(World.NewDataPath(), "served");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "thing.json"), "{\"name\":\"lamp\",\"count\":3}");
            var server = World.ServeFrom(folder);
            Thing thing = null;
            new RequestService().Async<Thing>(new Request().Get(World.Demo + "thing.json"), (ex, data) => thing = data);

            Assert.True(World.Await(() => thing != null));
            server.Stop();
            _ = World.Server;
            Assert.Equal("lamp", thing.name);
            Assert.Equal(3, thing.count);
        }

        [Fact]
        public void FailedCoRequestToAClosedPortCallsBackWithItsError()
        {
            var session = World.NewSession();
            // Stopping the listener before proxying to its port makes the connection fail, and the
            // coroutine must still call back with an error.
            var port = FreePort(out var closed);
            closed.Stop();
            World.UseProxy(port);
            var api = new Dorrono360ApiCo { BaseUrl = new Uri("http://data.catalog-host.example/demo") };
            Exception error = null;
            bool called = false;
            session.Scene.MainController.StartCoroutine(api.GetCatalogList((ex, list) => { error = ex; called = true; }));

            Assert.True(World.Await(() => called));
            _ = World.Server;
            Assert.NotNull(error);
        }

        [Fact]
        public void FailedCoRequestForAMissingCategoryCallsBackWithItsError()
        {
            var session = World.NewSession();
            var api = new Dorrono360ApiCo { BaseUrl = new Uri("http://data.catalog-host.example/demo") };
            Exception error = null;
            bool called = false;
            // The category "none" does not exist on the server, so the coroutine must call back
            // with a non-null error.
            session.Scene.MainController.StartCoroutine(api.GetCatalogItemList("demo", "none", (ex, list) => { error = ex; called = true; }));

            Assert.True(World.Await(() => called));
            Assert.NotNull(error);
        }
    }
}
