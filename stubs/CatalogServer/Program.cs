// Stand-in for the catalog web server (http://data.catalog-host.example/demo/...): serves the
// files of its data folder. The app reaches it through the HTTP proxy setting, so requests arrive
// in absolute form and Request.Url carries the catalog host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

public class CatalogServer
{
    private readonly string _data;
    private readonly List<string> _requests = new List<string>();
    private HttpListener _listener;

    public CatalogServer(string dataFolder = null)
    {
        _data = Path.GetFullPath(dataFolder ?? Path.Combine(AppContext.BaseDirectory, "data"));
    }

    /// <summary>Snapshot of the requests so far: "GET /demo/... X-Name: value".</summary>
    public List<string> Requests
    {
        get { lock (_requests) return new List<string>(_requests); }
    }

    public int Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        _listener = new HttpListener();
        _listener.Prefixes.Add("http://+:" + port + "/");
        _listener.Start();
        var listener = _listener;
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }) { IsBackground = true, Name = "CatalogServer" }.Start();
        return port;
    }

    public void Stop()
    {
        var l = _listener;
        _listener = null;
        if (l == null) return;
        try { l.Stop(); l.Close(); } catch { }
    }

    private void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string line = req.HttpMethod + " " + req.Url.PathAndQuery, headers = "";
        foreach (string name in req.Headers.AllKeys)
            if (name != null && name.StartsWith("X-", StringComparison.OrdinalIgnoreCase))
                headers += " " + name + ": " + req.Headers[name];
        lock (_requests) _requests.Add(line + headers);
        int status;
        try { status = Answer(ctx); }
        catch (Exception e) { Console.WriteLine("CatalogServer: " + e.Message); status = 500; }
        Console.WriteLine("CatalogServer: " + line + " -> " + status + headers);
        try
        {
            if (status != 200) ctx.Response.StatusCode = status;
            ctx.Response.Close();
        }
        catch { }
    }

    private int Answer(HttpListenerContext ctx)
    {
        string path = Regex.Replace(Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath), "/+", "/");
        if (!path.StartsWith("/demo/")) return 404;
        string rel = path.Substring("/demo/".Length);
        if (rel == "getCatalogList.php") rel = "getCatalogList.json";
        else if (rel == "getCategory.php")
        {
            string cat = ctx.Request.QueryString["category"];
            if (string.IsNullOrEmpty(cat) || cat.Contains("..") || cat.IndexOfAny(new[] { '/', '\\' }) >= 0)
                return 400;
            rel = "categories/" + cat + ".json";
        }
        string file = Path.GetFullPath(Path.Combine(_data, rel));
        if (!file.StartsWith(_data + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
            return 404;
        byte[] body = File.ReadAllBytes(file);
        var res = ctx.Response;
        res.StatusCode = 200;
        res.ContentType = ContentType(Path.GetExtension(file).ToLowerInvariant());
        res.ContentLength64 = body.Length;
        res.OutputStream.Write(body, 0, body.Length);
        return 200;
    }

    private static string ContentType(string ext)
    {
        switch (ext)
        {
            case ".json": return "application/json; charset=utf-8";
            case ".png": return "image/png";
            case ".jpg": case ".jpeg": return "image/jpeg";
            case ".eox": case ".xml": return "application/xml; charset=utf-8";
            case ".obj": case ".mtl": case ".txt": return "text/plain; charset=utf-8";
            default: return "application/octet-stream";
        }
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        port = new CatalogServer().Start(port);
        Console.WriteLine("CatalogServer listening on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }
}
