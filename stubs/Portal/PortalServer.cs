// Stand-in for the school portal (portal.school.example) and plugin server (app.example).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace ZenleRo.Portal
{
    public class PortalServer : IDisposable
    {
        const string Html = "text/html; charset=utf-8";
        readonly string data;
        readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();
        HttpListener listener;

        public PortalServer(string dataFolder = null)
        {
            data = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "data");
        }

        public int Port { get; private set; }

        public string Hosts
        {
            // The app's https portal and plugin hosts are both mapped to this single plain-http
            // listener on loopback.
            get { return "portal.school.example=http://127.0.0.1:" + Port + ";app.example=http://127.0.0.1:" + Port; }
        }

        public int Start(int port = 0)
        {
            if (port == 0)
            {
                var tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Port = port;
            new Thread(Loop) { IsBackground = true }.Start();
            return port;
        }

        public void Dispose()
        {
            if (listener != null)
            {
                listener.Close();
            }
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                Route(ctx.Request, res);
            }
            catch (Exception)
            {
                try
                {
                    res.StatusCode = 500;
                }
                catch (Exception)
                {
                }
            }
            try
            {
                res.Close();
            }
            catch (Exception)
            {
            }
        }

        void Route(HttpListenerRequest req, HttpListenerResponse res)
        {
            string path = req.Url.AbsolutePath;
            if (path == "/portal/Login/")
            {
                if (req.HttpMethod == "POST")
                {
                    Login(req, res);
                }
                else
                {
                    Send(res, 200, Html, LoginPage(false));
                }
            }
            else if (path.StartsWith("/portal/Index/"))
            {
                var cookie = req.Cookies["PortalSession"];
                string user;
                if (cookie == null || !sessions.TryGetValue(cookie.Value, out user))
                {
                    res.StatusCode = 302;
                    res.RedirectLocation = "/portal/Login/";
                    return;
                }
                Send(res, 200, Html, IndexPage(path.Substring(14).Trim('/'), user));
            }
            else if (path.StartsWith("/plugins/"))
            {
                string rel = Uri.UnescapeDataString(path.Substring(9)).TrimStart('/');
                string file = Path.Combine(data, "plugins", rel);
                if (rel.Contains("..") || !File.Exists(file))
                {
                    res.StatusCode = 404;
                    return;
                }
                string type;
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".json": type = "application/json"; break;
                    case ".png": type = "image/png"; break;
                    case ".js": type = "application/javascript"; break;
                    case ".html": type = Html; break;
                    default: type = "application/octet-stream"; break;
                }
                Send(res, 200, type, File.ReadAllBytes(file));
            }
            else
            {
                res.StatusCode = 404;
            }
        }

        void Login(HttpListenerRequest req, HttpListenerResponse res)
        {
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            string name = "", password = "";
            foreach (string pair in body.Split('&'))
            {
                string[] kv = pair.Split('=', 2);
                string value = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                if (kv[0] == "username")
                {
                    name = value;
                }
                else if (kv[0] == "password")
                {
                    password = value;
                }
            }
            using (var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "users.json"))))
            {
                foreach (var u in doc.RootElement.EnumerateArray())
                {
                    string un = u.GetProperty("username").GetString();
                    if (string.Equals(un, name, StringComparison.OrdinalIgnoreCase) && u.GetProperty("password").GetString() == password)
                    {
                        string id = Guid.NewGuid().ToString("N");
                        sessions[id] = un;
                        res.StatusCode = 302;
                        res.RedirectLocation = "/portal/Index/";
                        res.AppendHeader("Set-Cookie", "PortalSession=" + id + "; path=/");
                        return;
                    }
                }
            }
            Send(res, 200, Html, LoginPage(true));
        }

        string IndexPage(string id, string user)
        {
            var sb = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Schulportal</title></head><body>");
            sb.Append("<div class=\"header\"><h1>Schulportal</h1></div><div class=\"content\">");
            sb.Append("<div class=\"entry\">Angemeldet als " + WebUtility.HtmlEncode(user) + "</div>");
            string file = Path.Combine(data, "index", id + ".json");
            if (id.Length > 0 && id.IndexOfAny(new[] { '/', '\\', '.' }) < 0 && File.Exists(file))
            {
                sb.Append("<div class=\"entry\" onclick=\"window.open('https://portal.school.example/portal/Entry/" + id + "/')\">");
                sb.Append("<div class=\"entry description\">");
                sb.Append(WebUtility.HtmlEncode(File.ReadAllText(file).Trim()) + "</div></div>");
            }
            return sb.Append("</div></body></html>").ToString();
        }

        static string LoginPage(bool error)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Schulportal</title></head><body><h1>Anmeldung</h1>"
                + (error ? "<p class=\"error\">Benutzername oder Passwort falsch.</p>" : "")
                + "<form method=\"post\" action=\"/portal/Login/\"><input type=\"text\" name=\"username\">"
                + "<input type=\"password\" name=\"password\"><input type=\"submit\" value=\"Anmelden\"></form></body></html>";
        }

        static void Send(HttpListenerResponse res, int status, string type, object body)
        {
            byte[] bytes = body as byte[] ?? Encoding.UTF8.GetBytes((string)body);
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
