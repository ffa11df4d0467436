/*
 * Runs one game for a test. Start picks a loopback port through FreePort, sends console output
 * into Log, points the player prefs at a temporary file and rebuilds the example scene. Tests act
 * with Do using text commands, read the rendered screen through Screen and Lines, and block on
 * WaitFor until a condition holds or the time runs out. PutSave and SavedGame call the server's
 * accounts routes over HTTP to plant a save or read one back. Dispose restores the console, stops
 * the server and deletes the prefs file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Calendar;
using Example;
using GameServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;

namespace Tests
{
    /// <summary>
    /// One game as a player runs it: the server stand-in on a free port, the example's scene and
    /// the commands a player gives. Log lines are kept in Log.
    /// </summary>
    public sealed class Game : IDisposable
    {
        /// <summary>
        /// The port comes from FreePort. The server and every request made by Send share this Url.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
        public readonly Server Server;
        public readonly StringWriter Log = new StringWriter();
        public Commands Commands { get; private set; }
        private readonly TextWriter console = Console.Out;
        /// <summary>
        /// Each Game gets its own file name, handed over through PLAYERPREFS_PATH, so prefs stored
        /// in one test, such as a remembered login, stay out of the next. Restarts within the same
        /// Game keep the file, and Dispose deletes it.
        /// </summary>
        private readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

        public Game()
        {
            // Console output from any thread lands in Log through a synchronized writer, so tests
            // can search it for lines such as 401 or Save completed.
            Console.SetOut(TextWriter.Synchronized(Log));
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
            Server = new Server(Url, Path.Combine(AppContext.BaseDirectory, "accounts.json"));
            Server.Start();
            Start();
        }

        /// <summary>
        /// Starts the program anew, as a new run would: static state back to its first values.
        /// </summary>
        public void Start()
        {
            // Sets every static non-public field named instance in the game's assembly back to
            // null, so no singleton from the previous run survives. Types without such a field
            // give null here and are filtered out.
            foreach (FieldInfo field in typeof(Player).Assembly.GetTypes().Select(type => type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic)).Where(field => field != null))
            {
                field.SetValue(null, null);
            }
            // Player's statics would otherwise carry over within the process, so each is reset: no
            // ID, fresh stats and month economics, no achievements and a wallet of 0 cents.
            Player.ID = null;
            Player.Stats = new Statistics.Stats();
            Player.LastMonthEconomics = new MonthEconomics();
            Player.AchievementNames = new List<string>();
            Player.ChangeMoneyBreakdown(new Money.MoneyBreakdown(0));
            SaveManager.Save = null;
            GameManager.SetPlayerAccounts(null);
            // The engine is reset before the scene is built, because every new GameObject
            // registers itself with the engine in its constructor.
            Engine.Reset();
            GameScene scene = GameScene.Build(Url, Path.Combine(AppContext.BaseDirectory, "Data"));
            Commands = new Commands(scene);
            scene.Activate();
            // Start returns only after one engine frame has run on the new scene.
            Engine.Frame();
        }

        public string Screen => Commands.Show();

        public void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Commands.Execute(command);
            }
        }

        public bool WaitFor(Func<bool> condition, double seconds = 20)
        {
            return Engine.RunUntil(condition, seconds);
        }

        public bool WaitFor(string text, double seconds = 20)
        {
            return WaitFor(() => Screen.Contains(text), seconds);
        }

        public void Login(bool rememberMe = false)
        {
            // The remember-me toggle is set on or off every time rather than left as the scene
            // shows it.
            Do("type Canvas/Login/Username teacher", "type Canvas/Login/Password money123", "toggle Canvas/Login/RememberMe " + (rememberMe ? "on" : "off"), "click Canvas/Login/Login");
            Assert(WaitFor("Pick the player"));
        }

        /// <summary>
        /// Logs in and enters as the player at index, up to the main menu.
        /// </summary>
        public void Enter(int index = 0)
        {
            Login();
            Do("select Canvas/PlayerSelection/Identifier " + index, "click Canvas/PlayerSelection/Enter");
            Assert(WaitFor("[button] Play"));
        }

        public void Play(int index = 0)
        {
            Enter(index);
            Do("click Canvas/MainMenu/Play");
        }

        /// <summary>
        /// Drags notes and coins that the screen lists in the wallet, by label (e.g. "note 20 €"),
        /// into the drop zone.
        /// </summary>
        public void Pay(params string[] labels)
        {
            foreach (string label in labels)
            {
                // Takes the first screen line ending in, for example, [note 20 €] in the wallet.
                // The text before the two spaces is the object's path, which is handed to drag. If
                // no such note or coin is listed, First throws.
                string line = Lines().First(l => l.EndsWith("[" + label + "] in the wallet"));
                Do("drag " + line.Split("  ")[0] + " Canvas/MoneyTable/DropZone");
            }
        }

        public string[] Lines()
        {
            // Blank lines are dropped, so each entry is one listed object.
            return Screen.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        public int WalletCents()
        {
            return Player.GetMoneyBreakdown().TotalValueInCents;
        }

        public void PutSave(string identifier, Save save)
        {
            Send(HttpMethod.Put, "accounts/" + identifier + "/save", JsonConvert.SerializeObject(save));
        }

        public Save SavedGame(string identifier)
        {
            // The account JSON holds the save as a string in its save field, so it is parsed
            // twice: once as an object, then as a Save.
            return JsonConvert.DeserializeObject<Save>((string)JObject.Parse(Send(HttpMethod.Get, "accounts/" + identifier, null))["save"]);
        }

        /// <summary>
        /// A month of days from Monday with the given events (day index, type).
        /// </summary>
        public static Month Month(int days, params (int day, PaymentEvents.Type type)[] events)
        {
            string[] names = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
            // Day indexes are zero-based and names cycle from Monday. For example, Month(31, (2,
            // PAY_INTERNET)) makes days 1 to 31 and puts the internet bill on index 2, Wednesday
            // the 3rd. An event index of days or more throws.
            Day[] list = Enumerable.Range(0, days).Select(i => new Day { Name = names[i % 7], DayOfTheMonth = i + 1 }).ToArray();
            foreach (var e in events)
            {
                list[e.day].PaymentEventType = e.type;
            }
            return new Month { Days = list };
        }

        public static Save Save(Month month, int currentDay, string money)
        {
            return new Save(month, currentDay, money, new List<string>(), new Statistics.Stats());
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Server.Dispose();
            File.Delete(prefsPath);
        }

        private string Send(HttpMethod method, string route, string body)
        {
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(method, Url + route);
                if (body != null)
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                }
                // Blocks until the response body is read and returns it whatever the status code.
                return Task.Run(() => client.SendAsync(request).Result.Content.ReadAsStringAsync()).Result;
            }
        }

        internal static int FreePort()
        {
            // Port 0 makes the system choose an unused port. The listener is stopped at once so
            // the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Assert(bool condition)
        {
            // A failed check reports the whole log together with the current screen.
            Xunit.Assert.True(condition, Log + Environment.NewLine + Screen);
        }
    }
}
