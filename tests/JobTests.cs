/*
 * Each fact plays one job of the game end to end through Game: logging in, picking a player,
 * bills, groceries, the month's end, resumed saves, both minigames, achievements and panel slides.
 * Most facts first plant a save for an account with PutSave, built from Game.Month and MONEY_45,
 * so the day, the events and the wallet are known before Play. They then click, type and drag by
 * scene path. Checks that depend on frames, tweens or server replies go through WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AldaRio.General;
using Calendar;
using Money;
using Xunit;
using static PaymentEvents.Type;

namespace Tests
{
    /// <summary>
    /// One test per job of the game, played through the example's scene against the server
    /// stand-in with the clicks and drags a player gives.
    /// </summary>
    public class JobTests
    {
        // 20 + 10 + 5 euro notes and five 2 euro coins: 45 euros.
        private const string MONEY_45 = "[{\"ValueInCents\":2000,\"count\":1},{\"ValueInCents\":1000,\"count\":1},{\"ValueInCents\":500,\"count\":1},{\"ValueInCents\":200,\"count\":5}]";
        /// <summary>
        /// Path prefix of the large popup; tests append LeftButton, RightButton or Content/Text to
        /// it.
        /// </summary>
        private const string POPUP = "Canvas/Popups/LargePopup/";
        private static readonly string NL = Environment.NewLine;

        [Fact]
        public void LogIn()
        {
            using (Game game = new Game())
            {
                game.Do("type Canvas/Login/Username teacher", "type Canvas/Login/Password wrong", "click Canvas/Login/Login");
                // Checked right after the click, with no frame run yet, while the button shows as
                // disabled.
                Assert.Contains("Canvas/Login/Login  [button] Login (disabled)", game.Screen);
                // A log line that is exactly 401 marks the refused login. The next check ends at
                // NL, so the button only matches once it no longer shows (disabled).
                Assert.True(game.WaitFor(() => game.Log.ToString().Split(NL).Contains("401")));
                Assert.Contains("Canvas/Login/Login  [button] Login" + NL, game.Screen);

                // Without "remember me" the password is not kept.
                game.Login();
                Assert.NotEqual("money123", UnityEngine.PlayerPrefs.GetString("Password"));
                // The restart keeps this Game's prefs file, so the login with remember-me on below
                // is still stored for the later restart.
                game.Start();
                game.Login(rememberMe: true);
                // The picker lists all three accounts with the first one chosen.
                Assert.Contains("[dropdown] P-001 (options: P-001, P-002, P-003)", game.Screen);

                // A further restart reaches the picker with nothing typed, from the remembered
                // login alone.
                game.Start();
                Assert.True(game.WaitFor("Pick the player"));
            }
        }

        [Fact]
        public void PickThePlayer()
        {
            using (Game game = new Game())
            {
                // P-002 gets a save on day index 4 holding MONEY_45, which loads as 4500 cents
                // once entered.
                game.PutSave("P-002", Game.Save(Game.Month(31), 4, MONEY_45));
                game.Login(rememberMe: true);
                game.Do("select Canvas/PlayerSelection/Identifier 1");
                Assert.Contains("FirstName  Ben" + NL + "Canvas/PlayerSelection/LastName  Costa", game.Screen);
                game.Do("click Canvas/PlayerSelection/Enter");
                Assert.True(game.WaitFor("[button] Play"));
                Assert.Equal("P-002", Player.ID);
                Assert.Equal(4500, game.WalletCents());

                // After a restart, the remembered login and player lead straight back to the main
                // menu with the same wallet and no typing.
                game.Start();
                Assert.True(game.WaitFor("[button] Play"));
                Assert.Equal("P-002", Player.ID);
                Assert.Equal(4500, game.WalletCents());

                // A player with no save, picked after P-002, does not go on with P-002's save.
                StandIn.Engine.Objects.First(o => Example.Commands.PathOf(o) == "Canvas/PlayerSelection").SetActive(true);
                game.Do("select Canvas/PlayerSelection/Identifier 0", "click Canvas/PlayerSelection/Enter");
                Assert.True(game.WaitFor(() => Player.ID == "P-001"));
                Assert.Equal(0, game.WalletCents());
                Assert.Null(SaveManager.Save);
            }
        }

        [Fact]
        public void NewMonthWalksToTheFirstEvent()
        {
            using (Game game = new Game())
            {
                // Seeds UnityEngine.Random so the month drawn for a player with no save comes out
                // the same on each run.
                UnityEngine.Random.InitState(3);
                game.Play();
                Assert.True(game.WaitFor("Grid/Cell31/Number  31" + NL));
                Assert.Contains("Title  New Month", game.Screen);
                Assert.Contains("Grid/Cell1/Number  1" + NL, game.Screen);
                // The month starts in Cell1, so its 31 days fill Cell1 to Cell31 and no Cell32
                // exists.
                Assert.DoesNotContain("Grid/Cell32/", game.Screen);
                // With no save the player starts with 80000 cents, that is 800 euros.
                Assert.Equal(80000, game.WalletCents());
                game.Do("click " + POPUP + "RightButton");

                bool sawOptional = false;
                // Skips optional events until the first mandatory one. Each popup must stand on a
                // day that has an event, and a mandatory popup offers Start but no Skip.
                while (true)
                {
                    Assert.True(game.WaitFor(() => game.Screen.Contains("Title  Optional") || game.Screen.Contains("Title  Mandatory")));
                    CalendarManager calendar = CalendarManager.Instance;
                    Assert.NotEqual(NO_EVENT, calendar.CurrentMonth.Days[calendar.CurrentDayOfMonth].PaymentEventType);
                    if (game.Screen.Contains("Title  Mandatory"))
                    {
                        Assert.Contains(POPUP + "LeftButton  [button] Start", game.Screen);
                        Assert.DoesNotContain(POPUP + "RightButton", game.Screen);
                        break;
                    }
                    Assert.Contains(POPUP + "RightButton  [button] Skip", game.Screen);
                    sawOptional = true;
                    // The popup's text line is kept so the wait can tell the next popup from the
                    // skipped one, even when both share a title.
                    string skipped = game.Lines().First(l => l.StartsWith(POPUP + "Content/Text"));
                    game.Do("click " + POPUP + "RightButton");
                    Assert.True(game.WaitFor(() => !game.Screen.Contains(skipped)));
                }
                // With seed 3, at least one optional event comes before the first mandatory one.
                Assert.True(sawOptional);
            }
        }

        [Fact]
        public void PayABill()
        {
            using (Game game = new Game())
            {
                // Internet bill on day index 2, reached from day 0.
                game.PutSave("P-001", Game.Save(Game.Month(31, (2, PAY_INTERNET)), 0, MONEY_45));
                StartEvent(game, "Mandatory");
                Assert.Contains("BillEvent/Title  Internet" + NL + "Canvas/Game/BillEvent/Cost  35.00€", game.Screen);

                game.Pay("note 20 €");
                game.Do("click Canvas/MoneyTable/Pay");
                // 20 euros alone is short of the 35. Closing the popup leaves the note in the drop
                // zone.
                Assert.True(game.WaitFor("Not enough money!"));
                game.Do("click " + POPUP + "RightButton");
                Assert.True(game.WaitFor(() => !game.Screen.Contains(POPUP)));

                // With the 20 note still there, 20 + 10 + 5 + 2 = 37 euros pays the 35 and gives 2
                // euros change.
                game.Pay("note 10 €", "note 5 €", "coin 2 €");
                game.Do("click Canvas/MoneyTable/Pay");
                Assert.True(game.WaitFor("You change is: 2€"));
                // Of the 45 euros, 8 stay in the wallet and the 2 euros change comes back, giving
                // 1000 cents.
                Assert.Equal(1000, Wallet.Instance.GetBreakdown().TotalValueInCents);
                Assert.Contains("Sound: correct", game.Log.ToString());
                game.Do("click " + POPUP + "RightButton");

                // The server is read only after the log reports the save, so SavedGame sees the
                // paid bill.
                Assert.True(game.WaitFor(() => game.Log.ToString().Contains("Save completed")));
                Assert.Equal(1000, game.WalletCents());
                Assert.Equal(35f, Player.LastMonthEconomics.GetObligatorySpending());
                // Paying with change scores 1 on one attempt, against 2 for the exact payment in
                // PayForAProduct.
                Assert.Equal((2, 1), (Player.Stats.PayInternetEvaluation.Attempts, Player.Stats.PayInternetEvaluation.TotalScore));
                Assert.Contains(game.Server.Analytics, a => a.Contains("\"type\":\"PAY_INTERNET\",\"score\":1"));
                Save saved = game.SavedGame("P-001");
                // The stored save holds the bill's day index 2 and the 1000 cents left.
                Assert.Equal(2, saved.CurrentDay);
                Assert.Equal(1000, MoneyManager.Instance.FromJson(saved.SerializableMoneyBreakdown).TotalValueInCents);
                Assert.True(game.WaitFor(() => CalendarManager.Instance.CurrentDayOfMonth > 2));
            }
        }

        [Fact]
        public void OrderGroceries()
        {
            using (Game game = new Game())
            {
                game.PutSave("P-001", Game.Save(Game.Month(31, (2, FOOD_ORDER_EVENT)), 0, MONEY_45));
                game.Play();
                Assert.True(game.WaitFor("Your fridge is empty"));
                game.Do("click " + POPUP + "LeftButton");
                Assert.True(game.WaitFor("Order groceries"));
                // Item1 goes up twice and down once, ending at 1 beside one Item3. The 3.70 total
                // then returns as the optional event's cost.
                game.Do("click Canvas/Game/GroceryOrder/Item1/Increase", "click Canvas/Game/GroceryOrder/Item1/Increase", "click Canvas/Game/GroceryOrder/Item3/Increase", "click Canvas/Game/GroceryOrder/Item1/Decrease");
                Assert.Contains("Item1/Amount  1" + NL, game.Screen);
                Assert.Contains("GroceryOrder/Total  3.70 €", game.Screen);
                game.Do("click Canvas/Game/GroceryOrder/Order");
                Assert.True(game.WaitFor("OptionalEvent/Title  Grocery order" + NL + "Canvas/Game/OptionalEvent/Cost  3.70€"));
            }
        }

        [Fact]
        public void MonthEndStartsTheNextMonth()
        {
            using (Game game = new Game())
            {
                // The internet bill on day index 29 is the month's last event, reached from index
                // 27.
                game.PutSave("P-001", Game.Save(Game.Month(31, (29, PAY_INTERNET)), 27, MONEY_45));
                PayInternetExactly(game);
                game.Do("click " + POPUP + "RightButton");

                Assert.True(game.WaitFor("Title  Well Done"));
                // The month summary counts the 35 euro bill as obligatory spending.
                Assert.Contains("Obligatory spending : 35€ | Optional spending   : 0€ | Total               : 35€", game.Screen);
                game.Do("click " + POPUP + "RightButton");
                Assert.True(game.WaitFor("Title  New Month"));
                // 31 days from Monday end on a Wednesday, so the 30-day month starts on Thursday.
                Assert.DoesNotContain("Grid/Cell3/", game.Screen);
                Assert.Contains("Grid/Cell4/Number  1" + NL, game.Screen);
                Assert.Contains("Grid/Cell33/Number  30" + NL, game.Screen);
                Assert.DoesNotContain("Grid/Cell34/", game.Screen);
                // The 1000 cents left after the exact bill plus the 80000 a new month brings gives
                // 81000.
                Assert.Equal(81000, game.WalletCents());
            }

            // An optional event on the last day: skipping it ends the month once.
            using (Game game = new Game())
            {
                // Dinner falls on day index 30, the last of 31 days, reached from 28.
                game.PutSave("P-001", Game.Save(Game.Month(31, (30, DINNER_EVENT)), 28, MONEY_45));
                game.Play();
                Assert.True(game.WaitFor("Title  Optional"));
                game.Do("click " + POPUP + "RightButton");
                Assert.True(game.WaitFor("Title  Well Done"));
                game.Do("click " + POPUP + "RightButton");
                Assert.True(game.WaitFor("Title  New Month"));
            }
        }

        [Fact]
        public void ResumeFromTheServersSave()
        {
            using (Game game = new Game())
            {
                // Day 5 lies between a past internet bill on index 2 and the rent on index 9.
                // Stats and an achievement are planted so their loading can be checked.
                Save save = Game.Save(Game.Month(31, (2, PAY_INTERNET), (9, PAY_RENT)), 5, MONEY_45);
                save.Stats.PerfectPayments = 3;
                save.Stats.AddEvaluation(PAY_INTERNET, 2);
                save.Achievements.Add("First perfect payment");
                game.PutSave("P-003", save);
                game.Play(2);
                Assert.Equal(4500, game.WalletCents());
                Assert.Equal(3, Player.Stats.PerfectPayments);
                Assert.Equal(2, Player.Stats.PayInternetEvaluation.TotalScore);
                Assert.Equal(1, Player.Stats.PayInternetEvaluation.Attempts);
                Assert.Equal(new[] { "First perfect payment" }, Player.AchievementNames);
                // Play resumes on day 5 and walks to the rent on index 9. The past bill's icon
                // stays in Cell3, because the month starts on Monday in Cell1.
                Assert.True(game.WaitFor("The rent for your flat is due."));
                Assert.Contains("Grid/Cell3/Icon  [picture internet-icon]", game.Screen);
                Assert.Equal(9, CalendarManager.Instance.CurrentDayOfMonth);
            }
        }

        [Fact]
        public void PayForAProduct()
        {
            using (Game game = new Game())
            {
                game.Enter();
                game.Do("click Canvas/MainMenu/PayMinigame");
                Assert.True(game.WaitFor("Pay for this item"));
                string costLine = game.Lines().First(l => l.StartsWith("Canvas/PayMinigame/Panel/Cost"));
                // The text after the two spaces, for example 12.50€, is parsed with the invariant
                // culture and rounded to cents: 1250.
                int cost = (int)Math.Round(decimal.Parse(costLine.Split("  ")[1].TrimEnd('€'), CultureInfo.InvariantCulture) * 100);

                // Finds notes and coins in the wallet that make the cost exactly.
                List<(string path, int cents)> wallet = game.Lines().Where(l => l.EndsWith("] in the wallet")).Select(l => (l.Split("  ")[0], Cents(l))).ToList();
                // reach[s] holds wallet indexes whose values add up to s, or null while s is
                // unreached. Counting sum downward uses each note or coin at most once, and the
                // first set found for a sum is kept. For a cost of 700 paid from 500, 200, 200:
                // the 500 sets reach[500] to {0}, then the first 200 sets reach[700] to {0,1} and
                // reach[200] to {1}. If no set makes the cost, reach[cost] stays null and the loop
                // below throws.
                List<int>[] reach = new List<int>[cost + 1];
                reach[0] = new List<int>();
                for (int i = 0; i < wallet.Count; i++)
                {
                    for (int sum = cost; sum >= wallet[i].cents; sum--)
                    {
                        if (reach[sum] == null && reach[sum - wallet[i].cents] != null)
                        {
                            reach[sum] = new List<int>(reach[sum - wallet[i].cents]) { i };
                        }
                    }
                }
                // Last first, so the paths of the siblings before it stay as listed.
                foreach (int i in reach[cost].OrderByDescending(i => i))
                {
                    game.Do("drag " + wallet[i].path + " Canvas/MoneyTable/DropZone");
                }
                game.Do("click Canvas/PayMinigame/Panel/Pay");
                Assert.True(game.WaitFor("You made a perfect payment!"));
                // The exact payment scores 2, counts as a perfect payment and unlocks an
                // achievement, which is shown in the small popup.
                Assert.Equal(2, Player.Stats.PayMinigameEvaluation.TotalScore);
                Assert.Equal(1, Player.Stats.PerfectPayments);
                Assert.True(game.WaitFor("SmallPopup/Title  Achievement unlocked"));
                game.Do("click " + POPUP + "RightButton");
                Assert.Equal(0, MoneyDropZone.Instance.GetTotalValueInCents());
                Assert.True(Wallet.Instance.GetBreakdown().TotalValueInCents > 0);
            }
        }

        [Fact]
        public void CountTheChange()
        {
            using (Game game = new Game())
            {
                game.Enter();
                // After a pay game, the change is handed over with the pooled notes and coins of its wallet.
                game.Do("click Canvas/MainMenu/PayMinigame");
                Assert.True(game.WaitFor("Pay for this item"));
                game.Do("click Canvas/PayMinigame/Panel/End", "click Canvas/MainMenu/CountChangeMinigame");
                Assert.True(game.WaitFor("What is the correct change"));
                string costLine = game.Lines().First(l => l.StartsWith("Canvas/CountChangeMinigame/Panel/Cost"));
                decimal cost = decimal.Parse(costLine.Split("  ")[1].TrimEnd('€'), CultureInfo.InvariantCulture);
                Assert.DoesNotContain("] in the wallet", game.Screen);
                decimal paid = game.Lines().Where(l => l.EndsWith("] in the drop zone")).Sum(l => Cents(l)) / 100m;
                // The right answer is the button labeled with paid minus cost to two decimals:
                // paying 20.00 for 13.45 gives 6.55€.
                string answer = game.Lines().First(l => l.EndsWith("[button] " + (paid - cost).ToString("F2", CultureInfo.InvariantCulture) + "€")).Split("  ")[0];
                game.Do("click " + answer);
                // One click does not show the result yet; the same answer is clicked again before
                // it appears.
                Assert.DoesNotContain("You did great!", game.Screen);
                game.Do("click " + answer);
                Assert.True(game.WaitFor("You did great!"));
                Assert.Equal(1, Player.Stats.CountChangeEvaluation.Attempts);
                Assert.True(game.WaitFor(() => game.Server.Analytics.Any(a => a.Contains("COUNT_CHANGE_MINIGAME"))));
            }
        }

        [Fact]
        public void AchievementIsAnnouncedOnceAndSaved()
        {
            using (Game game = new Game())
            {
                game.PutSave("P-001", Game.Save(Game.Month(31, (2, PAY_INTERNET)), 0, MONEY_45));
                PayInternetExactly(game);
                Assert.True(game.WaitFor("SmallPopup/Title  Achievement unlocked"));
                Assert.Contains("First perfect payment: Pay the exact amount once.", game.Screen);
                game.Do("click " + POPUP + "RightButton");
                Assert.True(game.WaitFor(() => game.Log.ToString().Contains("Save completed")));
                // The achievement reaches the server's save once the log reports the save.
                Assert.Equal(new List<string> { "First perfect payment" }, game.SavedGame("P-001").Achievements);

                // Checking again does not add the same achievement a second time.
                Achievements.AchievementManager.Instance.CheckAchievements();
                Assert.Single(Player.AchievementNames);
            }
        }

        [Fact]
        public void PanelsSlideThroughTheTransitionManager()
        {
            using (Game game = new Game())
            {
                game.Play();
                Assert.True(game.WaitFor("Title  New Month"));
                UnityEngine.Transform calendar = game.Commands.Find("Canvas/Game/Calendar").transform;
                UnityEngine.Transform bill = game.Commands.Find("Canvas/Game/BillEvent").transform;
                UnityEngine.Transform table = game.Commands.Find("Canvas/MoneyTable").transform;
                Assert.True(game.WaitFor(() => calendar.localPosition.x == 0, 5));

                Task transition = TransitionManager.Instance.Transition(PanelTag.BILL_EVENT, true);
                Assert.True(game.WaitFor(() => bill.localPosition.x == 0, 5));
                // The money table follows only after the bill panel has arrived.
                Assert.Equal(-3300, table.localPosition.y);
                Assert.True(game.WaitFor(() => transition.IsCompleted, 5));
                // Once the transition completes, the table sits at -300 and the calendar has moved
                // out to 3000.
                Assert.Equal(-300, table.localPosition.y);
                Assert.Equal(3000, calendar.localPosition.x);

                // Going back to the calendar returns it to 0, sends the bill out to 3000 and drops
                // the table to -3300.
                transition = TransitionManager.Instance.Transition(PanelTag.CALENDAR, false);
                Assert.True(game.WaitFor(() => transition.IsCompleted, 5));
                Assert.Equal(0, calendar.localPosition.x);
                Assert.Equal(3000, bill.localPosition.x);
                Assert.Equal(-3300, table.localPosition.y);
            }
        }

        /// <summary>
        /// Plays from the server's save to its next event and starts it, until Pay is offered.
        /// </summary>
        private static void StartEvent(Game game, string kind)
        {
            // With no index, Play enters as P-001, the account that callers plant their saves for.
            game.Play();
            Assert.True(game.WaitFor("Title  " + kind));
            game.Do("click " + POPUP + "LeftButton");
            Assert.True(game.WaitFor("Canvas/MoneyTable/Pay  [button] Pay", 15));
        }

        /// <summary>
        /// Starts the save's internet bill (35 euros) and pays it exactly from MONEY_45.
        /// </summary>
        private static void PayInternetExactly(Game game)
        {
            StartEvent(game, "Mandatory");
            // 20 + 10 + 5 makes the 35 euros exactly, which scores a perfect payment.
            game.Pay("note 20 €", "note 10 €", "note 5 €");
            game.Do("click Canvas/MoneyTable/Pay");
            Assert.True(game.WaitFor("You made a perfect payment!"));
        }

        private static int Cents(string line)
        {
            // The label starts 6 characters after the last [, past note or coin and its space.
            // "[coin 50 cent]" gives 50, while "[note 20 €]" gives 20 * 100 = 2000.
            string label = line.Substring(line.LastIndexOf('[') + 6).Split(']')[0];
            decimal value = decimal.Parse(label.Split(' ')[0], CultureInfo.InvariantCulture);
            return (int)(label.EndsWith("cent") ? value : value * 100);
        }
    }
}
