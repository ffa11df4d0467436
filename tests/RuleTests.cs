/*
 * Exercises money breakdown arithmetic and its JSON round trip, random breakdown generation, month
 * and event-library rules, statistics routing, popup queueing, questionnaire clicks, two
 * message-bus variants and REST error codes. Test parallelization is turned off because these
 * tests share static state: the Engine, PlayerPrefs, scene singletons such as
 * MoneyManager.Instance, PopupManager and static message tables. Tests that need scene objects
 * call Scene() first, which resets the engine and prefs and builds a fresh scene. Dispose then
 * deletes this process's prefs file.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Calendar;
    using Money;
    using Omega.Rest;
    using Omega.Rest.RestUtil;
    using PaymentEvents;
    using Popup;
    using Prime31.MessageKitLite;
    using StandIn;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Xunit;
    using Kit = Prime31.MessageKit;
    using Type = PaymentEvents.Type;

    /// <summary>
    /// xUnit creates a new instance for every test and calls Dispose after each one, so the prefs
    /// file is removed between tests.
    /// </summary>
    public class RuleTests : IDisposable
    {
        /// <summary>
        /// Data folder beside the test binaries; both Scene() and the month test load assets from
        /// it.
        /// </summary>
        static readonly string Data = Path.Combine(AppContext.BaseDirectory, "Data");
        /// <summary>
        /// The process id in the file name keeps two test processes from sharing one prefs file.
        /// </summary>
        static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "ruletests-prefs-" + Environment.ProcessId + ".json");

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so tests that never call Scene()
            // still dispose without error.
            File.Delete(PrefsPath);
        }

        static MoneyDenomination Denomination(int cents, bool coin)
        {
            return new MoneyDenomination { ValueInCents = cents, IsCoin = coin };
        }

        /// <summary>
        /// Adds each pair in the order given; the JSON test compares Breakdown entries by index and
        /// relies on that order.
        /// </summary>
        static MoneyBreakdown Breakdown(params (MoneyDenomination denomination, int count)[] entries)
        {
            MoneyBreakdown breakdown = new MoneyBreakdown(0);
            foreach (var entry in entries)
            {
                breakdown.AddDenomination(entry.denomination, entry.count);
            }
            return breakdown;
        }

        // The example's whole scene, awake and started, with no remembered login.
        static Example.GameScene Scene()
        {
            // Set before the first PlayerPrefs call of the test, so that call sees PrefsPath, the
            // file Dispose deletes.
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
            PlayerPrefs.DeleteAll();
            // Clears objects left by an earlier test before a new scene is built.
            Engine.Reset();
            // A free port for the server URL, so separate scene builds do not collide on a fixed
            // port.
            Example.GameScene scene = Example.GameScene.Build("http://127.0.0.1:" + Game.FreePort() + "/", Data);
            scene.Activate();
            Engine.Frame();
            return scene;
        }

        static GameObject Node(string path)
        {
            // Searches Engine.Objects by full path; Enumerable.First throws
            // InvalidOperationException when no object matches.
            return Engine.Objects.First(o => Example.Commands.PathOf(o) == path);
        }

        [Fact]
        public void MoneyBreakdown_AddSubtractRemoveAndJsonKeepCountsAndTotals()
        {
            // five is a note; two and ten are coins.
            MoneyDenomination five = Denomination(500, false), two = Denomination(200, true), ten = Denomination(10, true);
            MoneyBreakdown a = Breakdown((five, 2), (two, 1));
            // b uses a separate 200-cent coin instance, yet the sum below counts it with two. The
            // test expects denominations equal in value and coin flag to merge. Totals: a = 2×500
            // + 200 = 1200 and b = 200 + 3×10 = 230.
            MoneyBreakdown b = Breakdown((Denomination(200, true), 1), (ten, 3));

            MoneyBreakdown sum = a + b;
            Assert.Equal(new[] { 2, 2, 3 }, new[] { sum.GetCount(five), sum.GetCount(two), sum.GetCount(ten) });
            Assert.Equal(3, sum.Breakdown.Count);
            Assert.Equal(1430, sum.TotalValueInCents);
            // + leaves both operands unchanged.
            Assert.Equal((1, 1200), (a.GetCount(two), a.TotalValueInCents));
            Assert.Equal((1, 230), (b.GetCount(two), b.TotalValueInCents));

            // sum − b gives counts 2, 1, 0. The ten entry is dropped entirely, so only 2 entries
            // remain.
            MoneyBreakdown difference = sum - b;
            Assert.Equal(new[] { 2, 1, 0 }, new[] { difference.GetCount(five), difference.GetCount(two), difference.GetCount(ten) });
            Assert.Equal(2, difference.Breakdown.Count);
            Assert.Equal(1200, difference.TotalValueInCents);
            // − also leaves its left operand unchanged.
            Assert.Equal(1430, sum.TotalValueInCents);
            // Subtracting more of a denomination than is present throws; so does subtracting a
            // denomination the left side lacks, or one absent in the other direction.
            Assert.Throws<InvalidOperationException>(() => Breakdown((two, 1), (five, 1)) - Breakdown((two, 2)));
            Assert.Throws<InvalidOperationException>(() => Breakdown((two, 1)) - Breakdown((five, 1)));
            Assert.Throws<InvalidOperationException>(() => Breakdown((five, 1)) - Breakdown((two, 1)));

            // a holds only one two, so removing 2 changes nothing; removing ten, which a lacks, is
            // also ignored. The totals stay (1, 1200).
            a.RemoveDenomination(two, 2);
            a.RemoveDenomination(ten, 1);
            Assert.Equal((1, 1200), (a.GetCount(two), a.TotalValueInCents));
            // Removing the last two drops its entry: 0 twos, 1 entry (five), 2×500 = 1000.
            a.RemoveDenomination(two, 1);
            Assert.Equal((0, 1, 1000), (a.GetCount(two), a.Breakdown.Count, a.TotalValueInCents));

            // MoneyManager.Instance is only available once the scene is built.
            Scene();
            // Reads the private field "denominations" by reflection, so renaming that field breaks
            // this test. The indices 0, 7 and last need at least 8 assets.
            MoneyDenomination[] assets = (MoneyDenomination[])typeof(MoneyManager).GetField("denominations", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MoneyManager.Instance);
            MoneyBreakdown saved = Breakdown((assets[0], 1), (assets[7], 2), (assets[assets.Length - 1], 3));
            MoneyBreakdown restored = MoneyManager.Instance.FromJson(saved.ToJson());
            Assert.Equal(saved.Breakdown.Count, restored.Breakdown.Count);
            for (int i = 0; i < saved.Breakdown.Count; i++)
            {
                // Assert.Same: FromJson must map entries back to the manager's own denomination
                // objects, in the saved order.
                Assert.Same(saved.Breakdown[i].denomination, restored.Breakdown[i].denomination);
                Assert.Equal(saved.Breakdown[i].count, restored.Breakdown[i].count);
            }
            Assert.Equal(saved.TotalValueInCents, restored.TotalValueInCents);
        }

        [Fact]
        public void GenerateRandomBreakdown_IsExactToTheCentAndCoinsOnlyWhenAsked()
        {
            Scene();
            // Amounts from one cent to 800 euros. Each runs five rounds in both modes because the
            // breakdown is random.
            foreach (float euros in new[] { 0.01f, 0.59f, 4.99f, 12.34f, 800f })
            {
                for (int round = 0; round < 5; round++)
                {
                    foreach (bool onlyCoins in new[] { false, true })
                    {
                        MoneyBreakdown breakdown = MoneyManager.Instance.GenerateRandomBreakdown(euros, onlyCoins);
                        // euros * 100 in float can land just below the whole cent (0.59f * 100 may
                        // not be exactly 59), so the expected cents are rounded.
                        Assert.Equal(Mathf.RoundToInt(euros * 100), breakdown.TotalValueInCents);
                        Assert.True(!onlyCoins || breakdown.Breakdown.All(dc => dc.denomination.IsCoin), euros + " € had a note");
                    }
                }
            }
        }

        [Fact]
        public void GenerateMonth_NamesDaysOnAndPlacesEachEventOnceInside()
        {
            Event_Library library = Example.Assets.Load(Data).EventLibrary;
            // Sorted types of every obligatory and optional event. Comparing sorted lists means
            // each type must appear exactly once in the month.
            Type[] events = library.ObligatoryEvents.Concat(library.OptionalEvents).Select(e => e.Type).OrderBy(t => t).ToArray();
            string[] weekdays = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
            MonthGenerator generator = new MonthGenerator(library);
            for (int round = 0; round < 20; round++)
            {
                // The month starts on the weekday after previous: Sunday is index 6, so (6 + 1) %
                // 7 = 0 gives Monday. Wednesday (2) gives Thursday (3).
                foreach ((string previous, int days) in new[] { ("Sunday", 31), ("Wednesday", 30) })
                {
                    // round is passed as the third argument and is expected back as MonthCount.
                    Month month = generator.GenerateMonth(days, new Day { Name = previous }, round);
                    int first = (Array.IndexOf(weekdays, previous) + 1) % 7;
                    Assert.Equal(round, month.MonthCount);
                    Assert.Equal(Enumerable.Range(0, days).Select(i => weekdays[(first + i) % 7]), month.Days.Select(d => d.Name));
                    Assert.Equal(Enumerable.Range(1, days), month.Days.Select(d => d.DayOfTheMonth));
                    Assert.Equal(events, month.Days.Where(d => d.PaymentEventType != Type.NO_EVENT).Select(d => d.PaymentEventType).OrderBy(t => t));
                    // No event may fall on the first or last day.
                    Assert.Equal(Type.NO_EVENT, month.FirstDay.PaymentEventType);
                    Assert.Equal(Type.NO_EVENT, month.LastDay.PaymentEventType);
                }
            }
        }

        [Fact]
        public void GetEventByType_PrefersObligatoryAndFallsBackToNoEvent()
        {
            // Built in memory rather than loaded from Data, so each list's contents are known.
            Event_Library library = ScriptableObject.CreateInstance<Event_Library>();
            library.ObligatoryEvents = new[] { new PaymentEvent { Type = Type.PAY_RENT, Name = "rent" }, new PaymentEvent { Type = Type.DINNER_EVENT, Name = "obligatory dinner" } };
            library.OptionalEvents = new[] { new PaymentEvent { Type = Type.DINNER_EVENT, Name = "optional dinner" }, new PaymentEvent { Type = Type.TRAVEL_EVENT, Name = "travel" } };

            // DINNER_EVENT sits in both lists and the obligatory one wins. TRAVEL_EVENT exists
            // only among optional events.
            Assert.Equal("obligatory dinner", library.GetEventByType(Type.DINNER_EVENT).Name);
            Assert.Equal("travel", library.GetEventByType(Type.TRAVEL_EVENT).Name);
            // PAY_WATER is in neither list; the lookup returns a non-null NO_EVENT with zero cost
            // instead of null.
            PaymentEvent missing = library.GetEventByType(Type.PAY_WATER);
            Assert.NotNull(missing);
            Assert.Equal((Type.NO_EVENT, 0), (missing.Type, missing.AverageCostInCents));
        }

        [Fact]
        public void Stats_AddsScoresToTheEvaluationOfTheirTypeOnly()
        {
            // Maps each event type to the evaluation that should collect its scores.
            Statistics.Stats stats = new Statistics.Stats();
            var evaluations = new Dictionary<Type, Statistics.EventEvaluation>
            {
                [Type.COUNT_MONEY_MINIGAME] = stats.CountMoneyEvaluation, [Type.PAY_MINIGAME] = stats.PayMinigameEvaluation,
                [Type.COUNT_CHANGE_MINIGAME] = stats.CountChangeEvaluation, [Type.PAY_ELECTRICITY] = stats.PayElectricityEvaluation,
                [Type.PAY_WATER] = stats.PayWaterEvaluation, [Type.PAY_INTERNET] = stats.PayInternetEvaluation,
                [Type.PAY_RENT] = stats.PayRentEvaluation, [Type.DINNER_EVENT] = stats.DinnerEvaluation,
                [Type.FOOD_ORDER_EVENT] = stats.FoodOrderEvaluation, [Type.SHOPPING_EVENT] = stats.ShoppingEvaluation,
                [Type.TRAVEL_EVENT] = stats.TravelEvaluation
            };
            foreach (Type type in evaluations.Keys)
            {
                // Using the enum's integer as one score gives every evaluation a distinct expected
                // total, so a type routed to the wrong evaluation shows up as a wrong sum.
                stats.AddEvaluation(type, (int)type);
                stats.AddEvaluation(type, 100);
            }
            foreach (var entry in evaluations)
            {
                Assert.Equal((2, (int)entry.Key + 100), (entry.Value.Attempts, entry.Value.TotalScore));
            }

            Statistics.EventEvaluation rent = new Statistics.EventEvaluation(Type.PAY_RENT);
            // An action whose type differs from the evaluation's is ignored.
            rent.AddAction(new Statistics.Action { Type = Type.PAY_WATER, Evaluation = 7 });
            Assert.Equal((0, 0), (rent.Attempts, rent.TotalScore));
        }

        [Fact]
        public void PopupManager_QueuesLargePopupsAndForcesACloseButton()
        {
            Example.Commands commands = new Example.Commands(Scene());
            string large = "Canvas/Popups/LargePopup/";
            Func<string, string> text = path => commands.Find(path).GetComponent<TMP_Text>().text;
            int clicked = 0;

            // The first large popup blocks the background, and its OK button counts clicks.
            PopupManager.ShowPopup(new PopupCreateInfo
            {
                PopupType = PopupType.LARGE, Title = "First", Content = new PopupContent[0], BlockBackground = true,
                RightButtonCreateInfo = new PopupButtonCreateInfo { IsUsed = true, Text = "OK", OnClickAction = () => clicked++ }
            });
            // The second large popup waits behind the first. The small popup shows at once in its
            // own slot.
            PopupManager.ShowPopup(new PopupCreateInfo { PopupType = PopupType.LARGE, Title = "Second", Content = new PopupContent[0] });
            PopupManager.ShowPopup(new PopupCreateInfo { PopupType = PopupType.SMALL, Title = "Small", Content = new PopupContent[0] });
            Engine.RunFor(0.2);
            Assert.Equal("First", text(large + "Title"));
            Assert.Equal("Small", text("Canvas/Popups/SmallPopupSlot/SmallPopup/Title"));
            // The fade is active because the visible large popup blocks the background.
            Assert.True(Node("Canvas/Popups/Fade").activeSelf);

            // The click runs the action once. The title stays "First" 0.3 s later and turns
            // "Second" within 2 s.
            commands.Find(large + "RightButton").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, clicked);
            Engine.RunFor(0.3);
            Assert.Equal("First", text(large + "Title"));
            Assert.True(Engine.RunUntil(() => text(large + "Title") == "Second", 2));
            // Second does not block the background, so the fade turns off.
            Assert.False(Node("Canvas/Popups/Fade").activeSelf);

            // Second was given no buttons: no left button exists, and the right button is forced
            // to read "Close".
            Assert.Throws<ArgumentException>(() => commands.Find(large + "LeftButton"));
            Assert.Equal("Close", text(large + "RightButton/Text"));
            // Closing Second hides the large popup without running First's action again.
            commands.Find(large + "RightButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(Engine.RunUntil(() => !Node("Canvas/Popups/LargePopup").activeSelf, 2));
            Assert.Equal(1, clicked);

            // A blocking popup queued behind a closing one keeps the background faded.
            PopupManager.ShowPopup(new PopupCreateInfo { PopupType = PopupType.LARGE, Title = "Third", Content = new PopupContent[0], BlockBackground = true });
            // Fourth waits behind Third; both block the background.
            PopupManager.ShowPopup(new PopupCreateInfo { PopupType = PopupType.LARGE, Title = "Fourth", Content = new PopupContent[0], BlockBackground = true });
            Engine.RunFor(0.2);
            // Closes Third; Fourth replaces it and the fade stays active.
            commands.Find(large + "RightButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(Engine.RunUntil(() => text(large + "Title") == "Fourth", 2));
            Engine.RunFor(0.2);
            Assert.True(Node("Canvas/Popups/Fade").activeSelf);

            // After ClosePopups, the next popup is shown.
            PopupManager.ClosePopups();
            // Checked with no engine time passing, so the popup must be shown synchronously.
            PopupManager.ShowPopup(new PopupCreateInfo { PopupType = PopupType.LARGE, Title = "Fifth", Content = new PopupContent[0] });
            Assert.True(Node("Canvas/Popups/LargePopup").activeSelf);
            Assert.Equal("Fifth", text(large + "Title"));
        }

        [Fact]
        public void Questionnaire_FirstClickSelectsSecondClickConfirms()
        {
            Scene();
            // The minigame object is activated and given a frame before
            // QuestionnaireManager.Instance is read.
            Node("Canvas/CountChangeMinigame").SetActive(true);
            Engine.Frame();
            QuestionnaireManager questionnaire = QuestionnaireManager.Instance;
            int correct = 0;
            // The member name is spelled as declared.
            questionnaire.OnCorrectAsnwerSelected = () => correct++;
            Action<int> click = i => questionnaire.answerButtons[i].onClick.Invoke();
            Func<int, Color> color = i => questionnaire.answerButtons[i].colors.normalColor;
            CreateQuestionInfo question = new CreateQuestionInfo { questionText = "Change?", answers = new[] { "1", "2", "3", "4" }, correctAnswerIndex = 2 };

            questionnaire.CreateQuestion(question);
            // The first click only selects. Selecting 0 then returns 2 to normal, and a second
            // click on 0 confirms a wrong answer: incorrect color, no callback.
            click(2);
            Assert.Equal(0, correct);
            Assert.Equal(questionnaire.selectedColor, color(2));
            click(0);
            Assert.Equal(new[] { questionnaire.selectedColor, questionnaire.normalColor }, new[] { color(0), color(2) });
            click(0);
            Assert.Equal(0, correct);
            Assert.Equal(questionnaire.incorrectColor, color(0));

            // A new question resets every button to the normal color.
            questionnaire.CreateQuestion(question);
            Assert.Equal(questionnaire.normalColor, color(0));
            click(2);
            Assert.Equal(0, correct);
            // Clicking the selected correct answer confirms it: the callback fires once and the
            // button turns the correct color.
            click(2);
            Assert.Equal(1, correct);
            Assert.Equal(questionnaire.correctColor, color(2));
            // After a correct answer further clicks change nothing: the callback does not fire
            // again and button 1 stays normal.
            click(2);
            click(1);
            click(1);
            Assert.Equal(1, correct);
            Assert.Equal(new[] { questionnaire.correctColor, questionnaire.normalColor }, new[] { color(2), color(1) });
        }

        /// <summary>
        /// Each interface adds to Count differently, so the total shows which overloads ran.
        /// </summary>
        class Receiver : MessageReceiver, MessageReceiver<int>, MessageReceiver<int, string>
        {
            public int Count;
            public System.Action OnReceive;

            public void onMessageReceived(int messageType)
            {
                Count++;
                // Lets a receiver unsubscribe itself while a post is delivering to it.
                OnReceive?.Invoke();
            }

            public void onMessageReceived(int messageType, int param)
            {
                Count += param;
            }

            public void onMessageReceived(int messageType, int first, string second)
            {
                // For example, 100 + "abc".Length adds 103.
                Count += first + second.Length;
            }
        }

        [Fact]
        public void MessageKitLite_DeliversOncePerReceiverByIdAndTable()
        {
            // Ids not used by the MessageKit test, because the message tables are static and
            // outlive a test.
            const int id = 91001, other = 91002;
            Receiver a = new Receiver(), b = new Receiver(), c = new Receiver();
            // b removes itself on its first delivery.
            b.OnReceive = () => MessageKitLite.removeObserver(id, b);
            MessageKitLite.addObserver(id, a);
            // Adding a twice still delivers once per post.
            MessageKitLite.addObserver(id, a);
            MessageKitLite.addObserver(id, b);
            MessageKitLite.addObserver(id, c);
            MessageKitLite<int>.addObserver(id, a);
            MessageKitLite<int>.addObserver(id, a);
            MessageKitLite<int, string>.addObserver(id, a);

            // Nothing observes other, so this post reaches no receiver.
            MessageKitLite.post(other);
            MessageKitLite.post(id);
            Assert.Equal((1, 1, 1), (a.Count, b.Count, c.Count));
            MessageKitLite.removeObserver(id, c);
            MessageKitLite.post(id);
            // a gets its second message. b removed itself and c was removed, so both stay at 1.
            Assert.Equal((2, 1, 1), (a.Count, b.Count, c.Count));

            // a goes 2 + 10 + 0 + 103 = 115. The long table is a separate table with no observers,
            // so its post adds nothing.
            MessageKitLite<int>.post(id, 10);
            MessageKitLite<long>.post(id, 1000);
            MessageKitLite<int, string>.post(id, 100, "abc");
            Assert.Equal(115, a.Count);
            // Clearing the plain table leaves the int table: the next int post adds 10 and a
            // reaches 125.
            MessageKitLite.clearMessageTable(id);
            MessageKitLite.post(id);
            MessageKitLite<int>.post(id, 10);
            Assert.Equal(125, a.Count);
            // Clears the remaining tables so their observers do not leak into later tests.
            MessageKitLite<int>.clearMessageTable(id);
            MessageKitLite<int, string>.clearMessageTable(id);
        }

        [Fact]
        public void MessageKit_DeliversOncePerHandlerByIdAndTable()
        {
            const int id = 92001, other = 92002;
            List<string> calls = new List<string>();
            // b is declared first as null so its lambda can refer to itself when removing itself.
            System.Action a = () => calls.Add("a"), c = () => calls.Add("c"), b = null;
            b = () =>
            {
                calls.Add("b");
                Kit.MessageKit.removeObserver(id, b);
            };
            Action<int> single = n => calls.Add("int " + n);
            Action<int, string> pair = (n, s) => calls.Add(n + s);
            Kit.MessageKit.addObserver(id, a);
            Kit.MessageKit.addObserver(id, a);
            Kit.MessageKit.addObserver(id, b);
            Kit.MessageKit.addObserver(id, c);
            Kit.MessageKit<int>.addObserver(id, single);
            Kit.MessageKit<int>.addObserver(id, single);
            Kit.MessageKit<int, string>.addObserver(id, pair);

            Kit.MessageKit.post(other);
            Kit.MessageKit.post(id);
            // Sorted before comparing, so the assertion does not depend on delivery order.
            Assert.Equal(new[] { "a", "b", "c" }, calls.OrderBy(s => s));
            calls.Clear();
            Kit.MessageKit.removeObserver(id, c);
            Kit.MessageKit.post(id);
            Assert.Equal(new[] { "a" }, calls);

            // "a" remains from the previous post. Then the int handler runs once despite being
            // added twice, the long table adds nothing, and the pair handler adds "3x".
            Kit.MessageKit<int>.post(id, 1);
            Kit.MessageKit<long>.post(id, 2);
            Kit.MessageKit<int, string>.post(id, 3, "x");
            Assert.Equal(new[] { "a", "int 1", "3x" }, calls);
            // With the plain table cleared and single removed, neither post adds anything and the
            // count stays 3.
            Kit.MessageKit.clearMessageTable(id);
            Kit.MessageKit<int>.removeObserver(id, single);
            Kit.MessageKit.post(id);
            Kit.MessageKit<int>.post(id, 4);
            Assert.Equal(3, calls.Count);
            // Cleanup for the pair table.
            Kit.MessageKit<int, string>.clearMessageTable(id);
        }

        [Fact]
        public void RestManager_ReportsHttpStatusOrZeroOnTheEngineThread()
        {
            // No scene is built; the engine is only reset so RunUntil can pump it.
            Engine.Reset();
            int testThread = Environment.CurrentManagedThreadId;
            // Starts a call with an error callback and pumps the engine for up to 10 s until the
            // error arrives. It then checks that the callback ran on the test thread, the one
            // pumping the engine.
            Func<Action<Action<Error>>, Error> fail = call =>
            {
                Error error = null;
                int thread = -1;
                call(e =>
                {
                    error = e;
                    thread = Environment.CurrentManagedThreadId;
                });
                Assert.True(Engine.RunUntil(() => error != null, 10), "no error came back");
                Assert.Equal(testThread, thread);
                return error;
            };

            string url = "http://127.0.0.1:" + Game.FreePort() + "/";
            // A real server backed by accounts.json; leaving the using block disposes it.
            using (GameServer.Server server = new GameServer.Server(url, Path.Combine(AppContext.BaseDirectory, "accounts.json")))
            {
                server.Start();
                RestManager.Initialize(new Omega.Settings.AppSettings { ServerUrl = url });
                // A wrong password returns 401, and an unknown account returns 404.
                Assert.Equal(401, fail(onError => RestManager.GetAccessToken("teacher", "wrong", null, onError)).Code);
                Assert.Equal(404, fail(onError => RestManager.GetAccount("NOPE", null, onError)).Code);
            }

            // A fresh free port with no server listening; the failed connection reports code 0.
            RestManager.Initialize(new Omega.Settings.AppSettings { ServerUrl = "http://127.0.0.1:" + Game.FreePort() });
            Assert.Equal(0, fail(onError => RestManager.GetAccount("P-001", null, onError)).Code);
        }
    }
}
