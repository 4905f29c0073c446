// Stand-in for the backend API and the xAPI learning record store: an in-memory HTTP server on 127.0.0.1, seeded from its data folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One server: Start(port, dataDir) loads the seed data, builds the scenario zips and listens on
/// http://127.0.0.1:PORT/ (and http://localhost:PORT/, the same loopback). Each request is handled
/// on the thread pool under one lock and logged in one line. Stop ends it.
/// </summary>
public partial class StandInServer
{
    readonly object gate = new object();
    HttpListener listener;
    Thread loop;
    string dataDir;

    // Seed data, changed in memory only.
    JArray users;
    JArray organisations;
    JArray scenarios;
    JObject lrs;

    // Built at Start from the scenario folders, keyed by scenario id.
    readonly Dictionary<int, byte[]> zips = new Dictionary<int, byte[]>();
    readonly Dictionary<int, byte[]> thumbnails = new Dictionary<int, byte[]>();

    public int Port { get; private set; }

    /// <summary>The server's own base, without a trailing slash, e.g. http://127.0.0.1:5080.</summary>
    public string Url { get; private set; }

    /// <summary>Runs the server until Ctrl+C. Arguments: [port (default 5080)] [data folder (default data/ beside the exe)].</summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        var server = new StandInServer();
        server.Start(port, data);
        var done = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        done.WaitOne();
        server.Stop();
    }

    /// <summary>Port 0 picks a free port. The seed data is read again on every Start.</summary>
    public void Start(int port, string dataDir)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        Url = "http://127.0.0.1:" + port;
        this.dataDir = Path.GetFullPath(dataDir);
        LoadSeed();

        listener = new HttpListener();
        listener.Prefixes.Add(Url + "/");
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        loop = new Thread(Loop) { IsBackground = true, Name = "StandInServer" };
        loop.Start();
        Console.WriteLine("[server] listening on " + Url + "/ with data from " + this.dataDir);
    }

    public void Stop()
    {
        if (listener == null)
        {
            return;
        }
        try
        {
            listener.Stop();
            listener.Close();
        }
        catch (Exception)
        {
        }
        listener = null;
        Console.WriteLine("[server] stopped");
    }

    void LoadSeed()
    {
        users = (JArray)ReadJson("users.json");
        organisations = (JArray)ReadJson("organisations.json");
        scenarios = (JArray)ReadJson("scenarios.json");
        lrs = (JObject)ReadJson("lrs.json");
        statements.Clear();
        states.Clear();
        zips.Clear();
        thumbnails.Clear();
        foreach (JObject s in scenarios)
        {
            string folder = (string)s["folder"];
            if (string.IsNullOrEmpty(folder))
            {
                continue;
            }
            int id = (int)s["id"];
            string dir = Path.Combine(dataDir, "scenarios", folder);
            zips[id] = BuildZip(dir, id);
            string thumb = Path.Combine(dir, "thumbnail.jpg");
            if (File.Exists(thumb))
            {
                thumbnails[id] = File.ReadAllBytes(thumb);
            }
        }
    }

    /// <summary>
    /// Every file of the folder at the zip's root. In scenario.json the placeholders {{server}},
    /// {{id}}, {{lrsUser}} and {{lrsPassword}} become this server's base URL, the scenario id and
    /// the LRS credentials.
    /// </summary>
    byte[] BuildZip(string dir, int id)
    {
        using (var ms = new MemoryStream())
        {
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string name = Path.GetFileName(file);
                    byte[] bytes = File.ReadAllBytes(file);
                    if (name == "scenario.json")
                    {
                        string text = File.ReadAllText(file)
                            .Replace("{{server}}", Url)
                            .Replace("{{id}}", id.ToString())
                            .Replace("{{lrsUser}}", (string)lrs["user"])
                            .Replace("{{lrsPassword}}", (string)lrs["password"]);
                        bytes = new UTF8Encoding(false).GetBytes(text);
                    }
                    using (var entry = zip.CreateEntry(name).Open())
                    {
                        entry.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            return ms.ToArray();
        }
    }

    JToken ReadJson(string name)
    {
        return Parse(File.ReadAllText(Path.Combine(dataDir, name)));
    }

    /// <summary>Dates stay strings, so lastPublish and xAPI timestamps go back out exactly as they came in.</summary>
    static JToken Parse(string text)
    {
        using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
        {
            return JToken.ReadFrom(reader);
        }
    }

    static JObject ParseObject(string text)
    {
        try
        {
            return Parse(text) as JObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    void Loop()
    {
        var current = listener;
        while (current != null && current.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = current.GetContext();
            }
            catch (Exception)
            {
                break;
            }
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    /// <summary>A status, a content type and a body.</summary>
    class Reply
    {
        public int Status;
        public string Type;
        public byte[] Body;
    }

    static Reply Json(int status, JToken json)
    {
        return new Reply { Status = status, Type = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None)) };
    }

    /// <summary>The API's success shape: {"data": ...}.</summary>
    static Reply Ok(JToken data)
    {
        return Json(200, new JObject { ["data"] = data });
    }

    /// <summary>The API's error shape: {"error":{"description": ...}}.</summary>
    static Reply Error(int status, string description)
    {
        return Json(status, new JObject { ["error"] = new JObject { ["description"] = description } });
    }

    static Reply Empty(int status)
    {
        return new Reply { Status = status, Body = new byte[0] };
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        Reply reply;
        try
        {
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string raw = req.RawUrl;
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            var query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));
            lock (gate)
            {
                reply = Route(req.HttpMethod, path, query, body, req.Headers);
            }
        }
        catch (Exception e)
        {
            reply = Error(500, e.Message);
        }
        Console.WriteLine("[server] " + req.HttpMethod + " " + req.RawUrl + " -> " + reply.Status);
        try
        {
            var res = ctx.Response;
            res.StatusCode = reply.Status;
            res.AddHeader("X-Experience-API-Version", "1.0.3");
            if (reply.Type != null)
            {
                res.ContentType = reply.Type;
            }
            res.ContentLength64 = reply.Body.Length;
            res.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            res.Close();
        }
        catch (Exception)
        {
            // The client went away.
        }
    }

    /// <summary>Keys and values are URL-decoded ('+' is a space); a repeated key keeps its last value.</summary>
    static Dictionary<string, string> ParseQuery(string query)
    {
        var result = new Dictionary<string, string>();
        foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? "" : pair.Substring(eq + 1);
            result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
        }
        return result;
    }

    static string Get(Dictionary<string, string> query, string key)
    {
        string value;
        return query.TryGetValue(key, out value) ? value : null;
    }

    Reply Route(string method, string path, Dictionary<string, string> query, string body, NameValueCollection headers)
    {
        if (path.StartsWith("/xapi/"))
        {
            return Lrs(method, path.Substring("/xapi/".Length).TrimEnd('/'), query, body, headers);
        }
        if (path.StartsWith("/files/") && method == "GET")
        {
            return Files(path);
        }
        string api = path.StartsWith("/api/") ? path.Substring("/api/".Length)
            : path.StartsWith("/test/api/") ? path.Substring("/test/api/".Length) : null;
        if (api == null)
        {
            return Error(404, "Not found");
        }
        return Api(method, api.TrimEnd('/'), query, body, headers["Authorization"]);
    }

    /// <summary>/files/scenarios/{id}.zip and /files/thumbnails/{id}.jpg, without a token, as the app downloads them.</summary>
    Reply Files(string path)
    {
        Dictionary<int, byte[]> table = null;
        string rest = null;
        string type = null;
        if (path.StartsWith("/files/scenarios/") && path.EndsWith(".zip"))
        {
            table = zips;
            rest = path.Substring("/files/scenarios/".Length);
            type = "application/zip";
        }
        else if (path.StartsWith("/files/thumbnails/") && path.EndsWith(".jpg"))
        {
            table = thumbnails;
            rest = path.Substring("/files/thumbnails/".Length);
            type = "image/jpeg";
        }
        int id;
        byte[] bytes;
        if (table == null || !int.TryParse(rest.Substring(0, rest.Length - 4), out id) || !table.TryGetValue(id, out bytes))
        {
            return Error(404, "Not found");
        }
        return new Reply { Status = 200, Type = type, Body = bytes };
    }
}
