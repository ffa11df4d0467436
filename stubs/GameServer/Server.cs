// Stand-in for the game's server: a small in-memory HTTP server for the game's login, players, saves and analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<User> users;
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        private readonly Dictionary<string, string> saves = new Dictionary<string, string>();
        private readonly List<string> analytics = new List<string>();
        private Thread thread;
        private volatile bool stopping;

        public Server(string url, string accountsPath)
        {
            AccountsFile file = JsonConvert.DeserializeObject<AccountsFile>(File.ReadAllText(accountsPath));
            users = file != null && file.Users != null ? file.Users : new List<User>();
            listener.Prefixes.Add(url);
        }

        public List<string> Analytics
        {
            get
            {
                lock (analytics)
                {
                    return new List<string>(analytics);
                }
            }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            stopping = true;
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }
        }

        private void Run()
        {
            while (!stopping)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped or closed.
                    return;
                }

                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string method = request.HttpMethod;
            string path = request.Url.AbsolutePath;
            int status;
            JToken body;

            try
            {
                status = Route(request, method, path, out body);
            }
            catch (JsonException)
            {
                status = 400;
                body = Message("Invalid JSON");
            }
            catch (Exception e)
            {
                status = 500;
                body = Message(e.Message);
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to do.
            }

            Console.WriteLine(method + " " + path + " " + status);
        }

        private int Route(HttpListenerRequest request, string method, string path, out JToken body)
        {
            string[] parts = path.Trim('/').Split('/');

            if (method == "POST" && path == "/token")
            {
                return PostToken(ReadBody(request), out body);
            }
            if (method == "GET" && path == "/accounts")
            {
                return GetAccounts(request.Headers["Authorization"], out body);
            }
            if (method == "GET" && parts.Length == 2 && parts[0] == "accounts")
            {
                return GetPlayer(Uri.UnescapeDataString(parts[1]), out body);
            }
            if (method == "PUT" && parts.Length == 3 && parts[0] == "accounts" && parts[2] == "save")
            {
                return PutSave(Uri.UnescapeDataString(parts[1]), ReadBody(request), out body);
            }
            if (method == "POST" && path == "/analytics")
            {
                return PostAnalytics(ReadBody(request), out body);
            }

            body = Message("Not found");
            return 404;
        }

        private int PostToken(string text, out JToken body)
        {
            JObject credentials = JObject.Parse(text);
            string username = (string)credentials["username"];
            string password = (string)credentials["password"];

            foreach (User user in users)
            {
                if (user.Username == username && user.Password == password)
                {
                    string token = Guid.NewGuid().ToString("N");
                    lock (tokens)
                    {
                        tokens[token] = user;
                    }
                    body = new JObject { ["access_token"] = token };
                    return 200;
                }
            }

            body = Message("Invalid username or password");
            return 401;
        }

        private int GetAccounts(string authorization, out JToken body)
        {
            const string prefix = "Bearer ";
            User user = null;
            if (authorization != null && authorization.StartsWith(prefix, StringComparison.Ordinal))
            {
                lock (tokens)
                {
                    tokens.TryGetValue(authorization.Substring(prefix.Length).Trim(), out user);
                }
            }
            if (user == null)
            {
                body = Message("Missing or invalid token");
                return 401;
            }

            JArray players = new JArray();
            foreach (Player player in user.Players)
            {
                players.Add(PlayerJson(player));
            }
            body = players;
            return 200;
        }

        private int GetPlayer(string identifier, out JToken body)
        {
            Player player = FindPlayer(identifier);
            if (player == null)
            {
                body = Message("Unknown player");
                return 404;
            }

            string save;
            lock (saves)
            {
                saves.TryGetValue(identifier, out save);
            }
            JObject json = PlayerJson(player);
            json["save"] = save;
            body = json;
            return 200;
        }

        private int PutSave(string identifier, string text, out JToken body)
        {
            if (FindPlayer(identifier) == null)
            {
                body = Message("Unknown player");
                return 404;
            }

            lock (saves)
            {
                saves[identifier] = text;
            }
            body = new JObject();
            return 200;
        }

        private int PostAnalytics(string text, out JToken body)
        {
            Console.WriteLine("Analytics: " + text.Replace("\r", " ").Replace("\n", " "));
            lock (analytics)
            {
                analytics.Add(text);
            }
            body = new JObject();
            return 200;
        }

        private Player FindPlayer(string identifier)
        {
            foreach (User user in users)
            {
                foreach (Player player in user.Players)
                {
                    if (player.Identifier == identifier)
                    {
                        return player;
                    }
                }
            }
            return null;
        }

        private static JObject PlayerJson(Player player)
        {
            return new JObject
            {
                ["id"] = player.Id,
                ["firstName"] = player.FirstName,
                ["lastName"] = player.LastName,
                ["identifier"] = player.Identifier
            };
        }

        private static JObject Message(string message)
        {
            return new JObject { ["message"] = message };
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private class AccountsFile
        {
            public List<User> Users { get; set; }
        }

        private class User
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public List<Player> Players { get; set; } = new List<Player>();
        }

        private class Player
        {
            public int Id { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Identifier { get; set; }
        }
    }
}
