// Part of the server replacement (stand-in for the Lorleria backend): host, router, envelope, files.
//  Map(name, (req, user) => reply [, auth]) : POST /api/<name>. req = the JSON body (a form POST arrives as a JObject of its fields);
//    user = the User whose accessKey the body carries (null if none on auth:false endpoints; else a wrong/missing key answers result
//    code 010003, action LOGOUT). The reply object (JObject or anonymous) is sent as JSON with result {resultCode "00"...}
//    added; a Raw reply is sent as is (HTML, bytes).
//  throw new ApiError(code, message[, action]) : answers result {resultCode: code, code, message, action ("STAY" by default)}.
//  MapFile(prefix, rest => bytes or null) : GET /files/<prefix><rest>; files under data/files/ are served first.
//  State : per-user state (State.cs, partial classes; user.State, user.State.Book(idx) to change a book's progress).
//    Catalog lists: Books, Topics, SeriesList, Courses, Users. BookJson(book, user) builds the client's BookItemDao
//    (BookDecorators add fields); PageSeconds/WordSpan give page audio timing; Png/Mp3 make media; Url(path) is absolute.
//  Other parts map their endpoints in `partial void MapStudy()` (own files) and may read their own data files with Load<T>.
//  Handlers run one at a time (lock), so state needs no more locking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lorleria.Server
{
    public class ApiError : Exception
    {
        public readonly string Code, Action;
        public ApiError(string code, string message, string action = "STAY") : base(message) { Code = code; Action = action; }
    }

    public class Raw
    {
        public string ContentType; public byte[] Body;
        public Raw(string contentType, byte[] body) { ContentType = contentType; Body = body; }
    }

    public partial class LorleriaServer
    {
        public readonly string DataDir;
        public string BaseUrl { get; private set; }
        public AppConfig App;
        public List<User> Users;
        public List<Book> Books;
        public List<Topic> Topics;
        public List<Series> SeriesList;
        public List<Course> Courses;
        public readonly Dictionary<string, User> Keys = new Dictionary<string, User>();
        readonly Dictionary<string, (Func<JObject, User, object> fn, bool auth)> routes = new Dictionary<string, (Func<JObject, User, object>, bool)>();
        readonly List<(string prefix, Func<string, byte[]> fn)> files = new List<(string, Func<string, byte[]>)>();
        readonly object sync = new object();
        HttpListener listener;
        int lastId = 1000;

        public LorleriaServer(string dataDir)
        {
            DataDir = dataDir;
            App = Load<AppConfig>("app.json");
            Topics = Load<List<Topic>>("topics.json");
            Courses = Load<List<Course>>("courses.json");
            SeriesList = Load<List<Series>>("series.json");
            Books = Load<List<Book>>("books.json").OrderBy(b => b.seq).ToList();
            Users = Load<List<User>>("users.json");
            foreach (var kv in Load<Dictionary<string, State>>("state.json") ?? new Dictionary<string, State>())
                Users.First(u => u.id == kv.Key).State = kv.Value;
            lastId = Math.Max(lastId, Users.SelectMany(u => u.State.words).Select(w => w.idx).DefaultIfEmpty().Max());
            MapStart();
            MapHome();
            MapBookFiles();
            MapStudy();
        }

        partial void MapStudy();

        /// <summary>Reads data/<name> (JSON, comments allowed); default(T) when the file is missing.</summary>
        public T Load<T>(string name)
        {
            var path = Path.Combine(DataDir, name);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
        }

        public void Map(string name, Func<JObject, User, object> handler, bool auth = true) => routes[name] = (handler, auth);
        public void MapFile(string prefix, Func<string, byte[]> make) => files.Add((prefix, make));
        public string Url(string path) => BaseUrl + "/" + path;
        public int NextId() => ++lastId;

        public string Start(int port)
        {
            if (port == 0) { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); }
            BaseUrl = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "LorleriaServer" }.Start();
            return BaseUrl;
        }

        public void Stop()
        {
            try { listener?.Stop(); listener?.Close(); } catch (ObjectDisposedException) { }
        }

        void Loop()
        {
            var l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath;
            int status = 200; object reply;
            try
            {
                lock (sync) reply = Route(ctx, path);
                if (reply == null) status = 404;
            }
            catch (Exception e) { Console.Error.WriteLine(path + ": " + e); status = 500; reply = null; }
            var res = ctx.Response;
            try
            {
                res.StatusCode = status;
                var raw = reply as Raw ?? new Raw("application/json; charset=UTF-8", Encoding.UTF8.GetBytes(reply == null ? "" : ((JObject)reply).ToString(Formatting.None)));
                res.ContentType = raw.ContentType;
                res.ContentLength64 = raw.Body.Length;
                res.OutputStream.Write(raw.Body, 0, raw.Body.Length);
                res.Close();
            }
            catch (Exception) { res.Abort(); }
        }

        object Route(HttpListenerContext ctx, string path)
        {
            if (path.StartsWith("/files/")) return FileReply(Uri.UnescapeDataString(path.Substring(7)));
            if (!path.StartsWith("/api/") || ctx.Request.HttpMethod != "POST" || !routes.TryGetValue(path.Substring(5), out var r)) return null;
            var req = ReadBody(ctx.Request);
            var key = (string)req["accessKey"];
            var user = key != null && Keys.TryGetValue(key, out var u) ? u : null;
            try
            {
                if (r.auth && user == null) throw new ApiError("010003", "Your login has expired. Please log in again.", "LOGOUT");
                var o = r.fn(req, user);
                if (o is Raw) return o;
                var j = o as JObject ?? JObject.FromObject(o ?? new { });
                if (j["result"] == null) j.AddFirst(new JProperty("result", Result("00", "", null)));
                return j;
            }
            catch (ApiError e) { return new JObject { ["result"] = Result(e.Code, e.Message, e.Action) }; }
        }

        public static JObject Result(string code, string message, string action) =>
            new JObject { ["resultCode"] = code, ["code"] = code, ["message"] = message, ["msg"] = message, ["action"] = action ?? "" };

        Raw FileReply(string rest)
        {
            var root = Path.GetFullPath(Path.Combine(DataDir, "files"));
            var local = Path.GetFullPath(Path.Combine(root, rest));
            if (local.StartsWith(root) && File.Exists(local)) return new Raw(Mime(rest), File.ReadAllBytes(local));
            foreach (var f in files)
                if (rest.StartsWith(f.prefix) && f.fn(rest.Substring(f.prefix.Length)) is byte[] b) return new Raw(Mime(rest), b);
            return null;
        }

        static JObject ReadBody(HttpListenerRequest r)
        {
            string body; using (var sr = new StreamReader(r.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
            var ct = r.ContentType ?? "";
            if (body.TrimStart().StartsWith("{")) return JObject.Parse(body);
            if (ct.StartsWith("application/x-www-form-urlencoded"))
            {
                var o = new JObject();
                foreach (var kv in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var p = kv.Split('=', 2);
                    o[Uri.UnescapeDataString(p[0].Replace('+', ' '))] = p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "";
                }
                return o;
            }
            if (ct.StartsWith("multipart/form-data"))
            {
                var o = new JObject();
                var boundary = "--" + ct.Split("boundary=")[1].Trim('"');
                foreach (var part in body.Split(boundary))
                {
                    int h = part.IndexOf("\r\n\r\n"), n = part.IndexOf("name=\"");
                    if (h < 0 || n < 0) continue;
                    var name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    var value = part.Substring(h + 4);
                    o[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
                return o;
            }
            return new JObject();
        }

        static string Mime(string name) => Path.GetExtension(name).ToLowerInvariant() switch
        {
            ".png" => "image/png", ".jpg" => "image/jpeg", ".mp3" => "audio/mpeg", ".zip" => "application/zip",
            ".json" => "application/json", ".pdf" => "application/pdf", _ => "application/octet-stream"
        };

        // Same cipher as the app's AES256Cipher (AES-256-CBC, PKCS7; key = UTF-8 bytes zero-padded/cut to 32, IV = first 16 key bytes; base64).
        // Local copy so the server builds without the app.
        public static string AesEncrypt(string plain, string key)
        {
            var k = new byte[32];
            var kb = Encoding.UTF8.GetBytes(key);
            Array.Copy(kb, k, Math.Min(32, kb.Length));
            using var aes = Aes.Create();
            aes.Mode = CipherMode.CBC; aes.Padding = PaddingMode.PKCS7; aes.Key = k; aes.IV = k.Take(16).ToArray();
            var data = Encoding.UTF8.GetBytes(plain);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }
}
