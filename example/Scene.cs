// The start's scene: what Unity would load from the scene file, built here from the game's own
// classes. Every serialized field is set before the root is activated, as Unity deserializes a
// scene before Awake.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Achievements;
using AldaRio.Audio;
using AldaRio.General;
using Calendar;
using Money;
using Omega.Settings;
using PaymentEvents;
using Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the scene's object tree and wires every serialized field by reflection. Builders
    /// share state through the fields below: moneyTable, dropZone and moneyManager are set while
    /// building the money table and read by later builders, and productList is set right after it,
    /// so the call order in BuildAll matters.
    /// </summary>
    public class GameScene
    {
        public const float SCREEN_WIDTH = 1920;
        public const float SCREEN_HEIGHT = 1080;
        /// <summary>
        /// Panels are built shifted by this amount, which puts them outside the screen rect that
        /// Commands.Show lists.
        /// </summary>
        private const float OFF_SCREEN = 3000;

        public GameObject Root { get; private set; }
        public Canvas Canvas { get; private set; }
        /// <summary>
        /// WalletArea and DropZoneArea are exposed for Commands, which places money by comparing
        /// positions with these rects.
        /// </summary>
        public RectTransform WalletArea { get; private set; }
        public RectTransform DropZoneArea { get; private set; }

        private Assets assets;
        private Transform prefabs;
        private RectTransform moneyTable;
        private MoneyDropZone dropZone;
        private MoneyManager moneyManager;
        private ProductList productList;
        /// <summary>
        /// Filled by each Panel call. It is handed to the TransitionManager only after all panels
        /// are built, because Set converts the list into a new one at that moment, so entries added
        /// later would not be seen.
        /// </summary>
        private readonly List<object> panelEntries = new List<object>();

        /// <summary>
        /// Builds the whole scene under an inactive canvas; Activate wakes it.
        /// </summary>
        public static GameScene Build(string serverUrl, string dataFolder)
        {
            GameScene scene = new GameScene();
            // Assets are loaded first, because nearly every builder reads denominations, libraries
            // or sprites from them.
            scene.assets = Assets.Load(dataFolder);
            scene.BuildAll(serverUrl);
            return scene;
        }

        public void Activate()
        {
            // Setting the root active makes the whole tree active in the hierarchy at once, after
            // all fields are set.
            Root.SetActive(true);
        }

        private void BuildAll(string serverUrl)
        {
            Root = new GameObject("Canvas");
            // The root stays inactive while its components are added, so none of them wakes with
            // half-set fields.
            Root.SetActive(false);
            Root.GetComponent<RectTransform>().sizeDelta = new Vector2(SCREEN_WIDTH, SCREEN_HEIGHT);
            Canvas = Root.AddComponent<Canvas>();
            // The prefab holder is an inactive root outside the canvas, so its templates never
            // show up as active objects.
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);
            Transform canvas = Root.transform;

            Build build = ScriptableObject.CreateInstance<Build>();
            // The server URL reaches the game only through this Build asset on the GameManager.
            build.Settings = new AppSettings { ServerUrl = serverUrl };
            Set(Node("GameManager", canvas).AddComponent<GameManager>(), "build", build);

            // All three panels exist before BuildLogin, because the login and player-selection
            // scripts need references to each of them.
            GameObject mainMenu = Node("MainMenu", canvas);
            GameObject settingsPanel = Node("PlayerSelection", canvas);
            GameObject loginPanel = Node("Login", canvas);
            BuildLogin(loginPanel, settingsPanel, mainMenu);

            Transform game = Node("Game", canvas).transform;
            // The game node stays inactive until the menu's Play button wakes it.
            game.gameObject.SetActive(false);
            // The money table must come before Products, which needs its MoneyManager. The
            // minigames need productList and dropZone, BuildGame needs dropZone and moneyTable,
            // and the menu needs both minigames.
            moneyTable = BuildMoneyTable(canvas);
            productList = assets.Products(moneyManager);
            PayForProductMinigame payMinigame = BuildPayMinigame(canvas);
            CountChangeMinigame countChange = BuildCountChangeMinigame(canvas);
            BuildGame(game);
            BuildMainMenu(mainMenu, game.gameObject, payMinigame, countChange);
            // The menu and the player panel are built active and then hidden, leaving the login
            // panel as the only visible panel.
            mainMenu.SetActive(false);
            settingsPanel.SetActive(false);

            GameObject audio = Node("AudioManager", canvas);
            AudioManager audioManager = audio.AddComponent<AudioManager>();
            Set(audioManager, "audioSource", audio.AddComponent<AudioSource>());
            // Builds one private nested AudioEntry per tag, with a clip named after the tag in
            // lower case; PICK gets a clip named "pick". Set then converts the list into the
            // field's own collection type.
            Set(audioManager, "clips", new[] { AudioTag.PICK, AudioTag.CORRECT, AudioTag.PERFECT, AudioTag.FAILED }
                .Select(tag => Make(typeof(AudioManager), "AudioEntry", "Tag", tag, "Clip", new AudioClip { name = tag.ToString().ToLower() })).ToList());
            Set(Node("AchievementManager", canvas).AddComponent<AchievementManager>(), "achievements", assets.Achievements);
            // Every Panel call has already run by this point; BuildPopups adds no panels.
            Set(Node("TransitionManager", canvas).AddComponent<TransitionManager>(), "panels", panelEntries);
            BuildPopups(canvas);
        }

        private void BuildLogin(GameObject loginPanel, GameObject settingsPanel, GameObject mainMenu)
        {
            Transform login = loginPanel.transform;
            Text("Title", login, 0, 300, "Login");
            PlayerIdentifierSelection selection = settingsPanel.AddComponent<PlayerIdentifierSelection>();
            // The LoginManager sits directly under the root rather than inside the login panel, so
            // hiding the login panel does not deactivate it.
            LoginManager loginManager = Node("LoginManager", Root.transform).AddComponent<LoginManager>();
            Set(loginManager, "usernameInput", Input("Username", login, 0, 150));
            Set(loginManager, "passwordInput", Input("Password", login, 0, 50));
            Set(loginManager, "rememberMeToggel", Node("RememberMe", login, 0, -50, 300, 50).AddComponent<Toggle>());
            Set(loginManager, "loginButton", Button("Login", login, 0, -150, "Login"));
            Set(loginManager, "playerIdentifierSelection", selection);
            Set(loginManager, "settingsPanel", settingsPanel);
            Set(loginManager, "loginPanel", loginPanel);
            Set(loginManager, "mainMenuPanel", mainMenu);

            Transform panel = settingsPanel.transform;
            Text("Title", panel, 0, 300, "Pick the player");
            // The selection script lives on the settings panel itself and is given that same panel
            // as its settingsPanel.
            Set(selection, "identifierDropdown", Node("Identifier", panel, 0, 150, 400, 60).AddComponent<TMP_Dropdown>());
            Set(selection, "firstNameText", Text("FirstName", panel, 0, 50, ""));
            Set(selection, "lastNameText", Text("LastName", panel, 0, -20, ""));
            Set(selection, "enterButton", Button("Enter", panel, 0, -150, "Enter"));
            Set(selection, "settingsPanel", settingsPanel);
            Set(selection, "mainMenuPanel", mainMenu);
        }

        private void BuildMainMenu(GameObject mainMenu, GameObject game, PayForProductMinigame payMinigame, CountChangeMinigame countChange)
        {
            Transform menu = mainMenu.transform;
            Text("Title", menu, 0, 300, "Main menu");
            // Play loads the game scene in Unity: here it leaves the menu and wakes the game root.
            Button("Play", menu, 0, 150, "Play").onClick.AddListener(() =>
            {
                mainMenu.SetActive(false);
                game.SetActive(true);
            });
            // Each minigame is started straight from its menu button.
            Button("PayMinigame", menu, 0, 50, "Pay for a product").onClick.AddListener(payMinigame.StartGame);
            Button("CountChangeMinigame", menu, 0, -50, "Count the change").onClick.AddListener(countChange.StartGame);
        }

        private RectTransform BuildMoneyTable(Transform canvas)
        {
            // The table starts at y = -300 - 3000 = -3300, below the screen. The Panel wiring for
            // payment panels slides it to (0, -300) and back.
            GameObject table = Node("MoneyTable", canvas, 0, -300 - OFF_SCREEN, 1900, 460);
            Transform walletNode = Node("Wallet", table.transform, -450, 0, 900, 440).transform;
            Text("Label", walletNode, 0, 200, "Wallet");
            Transform zoneNode = Node("DropZone", table.transform, 500, 0, 700, 440).transform;
            Text("Label", zoneNode, 0, 200, "Drop money here");
            Transform moneyParent = Node("Money", table.transform).transform;
            WalletArea = (RectTransform)walletNode;
            DropZoneArea = (RectTransform)zoneNode;

            MoneyGameObject[] moneyPrefabs = new MoneyGameObject[assets.Denominations.Length];
            RectTransform[] slots = new RectTransform[moneyPrefabs.Length];
            for (int i = 0; i < moneyPrefabs.Length; i++)
            {
                MoneyDenomination denomination = assets.Denominations[i];
                // The name doubles as the sprite name. A coin of 50 cents becomes "coin-0.5" and a
                // note of 1000 cents "note-10", with the invariant culture giving a dot.
                string name = (denomination.IsCoin ? "coin-" : "note-") + (denomination.ValueInCents / 100f).ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Wallet slots form rows of five, 180 apart, starting at (-360, 120) and going
                // down by 150 per row. Slot 7 lands at x = -360 + 2 × 180 = 0, y = 120 - 150 =
                // -30.
                slots[i] = (RectTransform)Node("Slot-" + name, walletNode, -360 + i % 5 * 180, 120 - i / 5 * 150, 160, 80).transform;
                // Coins are 50 by 50 and notes 120 by 60. Each one is built once here as the
                // template for its denomination.
                GameObject money = Node(name, moneyParent, 0, 0, denomination.IsCoin ? 50 : 120, denomination.IsCoin ? 50 : 60);
                money.AddComponent<Image>().sprite = assets.Sprite(name);
                moneyPrefabs[i] = money.AddComponent<MoneyGameObject>();
                Set(moneyPrefabs[i], "moneyDenomination", denomination);
            }

            Wallet wallet = walletNode.gameObject.AddComponent<Wallet>();
            // The same template array goes to both the Wallet and the MoneyGameobjectManager,
            // index for index with the denominations.
            Set(wallet, "moneyDenominationTransforms", moneyPrefabs);
            Set(wallet, "moneyPositions", slots);
            Set(wallet, "walletDropZone", walletNode);
            dropZone = zoneNode.gameObject.AddComponent<MoneyDropZone>();
            Set(dropZone, "dropZoneRect", zoneNode);
            Set(dropZone, "dropZoneBackground", zoneNode.gameObject.AddComponent<Image>());
            MoneyGameobjectManager manager = table.AddComponent<MoneyGameobjectManager>();
            Set(manager, "moneyPrefabs", moneyPrefabs);
            Set(manager, "tableRect", table.transform);
            Set(manager, "moneyParent", moneyParent);
            Set(manager, "canvas", Canvas);
            // Kept in a field, because BuildAll passes it to Assets.Products right after this
            // method returns.
            moneyManager = table.AddComponent<MoneyManager>();
            Set(moneyManager, "denominations", assets.Denominations);
            return (RectTransform)table.transform;
        }

        private void BuildGame(Transform game)
        {
            // Calendar: 6 weeks of 7 days from Monday, and the marker on top.
            GameObject calendarPanel = Node("Calendar", game, OFF_SCREEN, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
            Transform grid = Node("Grid", calendarPanel.transform).transform;
            DayContainer[] days = new DayContainer[42];
            for (int i = 0; i < days.Length; i++)
            {
                // Cells run in rows of seven, 120 wide and 100 tall, from (-360, 250). Cell 9 (i =
                // 8) is in column 1 of row 1, at (-240, 150).
                GameObject cell = Node("Cell" + (i + 1), grid, -360 + i % 7 * 120, 250 - i / 7 * 100, 120, 100);
                days[i] = cell.AddComponent<DayContainer>();
                Set(days[i], "background", cell.AddComponent<Image>());
                Set(days[i], "dayNumberText", Text("Number", cell.transform, 0, 20, ""));
                Set(days[i], "eventIcon", Node("Icon", cell.transform, 0, -20, 50, 50).AddComponent<Image>());
            }
            CalendarMarker marker = Node("Marker", calendarPanel.transform, 0, 0, 120, 100).AddComponent<CalendarMarker>();
            CalendarManager calendar = calendarPanel.AddComponent<CalendarManager>();
            Set(calendar, "eventLibrary", assets.EventLibrary);
            Set(calendar, "dayContainers", days);
            Set(calendar, "calendarMarker", marker);
            // The calendar slides alone; unlike the event panels, it does not bring the money
            // table.
            Panel(PanelTag.CALENDAR, calendarPanel, false);

            // Events: the bill and optional panels, with the money table sliding in after them.
            GameObject payment = Node("PaymentEventManager", game);
            PaymentEventManager paymentManager = payment.AddComponent<PaymentEventManager>();
            Set(paymentManager, "moneyDropZone", dropZone);
            Set(paymentManager, "billContainer", EventPanel("BillEvent", game, PanelTag.BILL_EVENT));
            Set(paymentManager, "optionalEventContainer", EventPanel("OptionalEvent", game, PanelTag.OPTIONAL_EVENT));
            // The Pay button is a child of the money table, so it slides in with the table. It
            // starts hidden.
            Button pay = Button("Pay", moneyTable, 75, -150, "Pay");
            pay.gameObject.SetActive(false);
            Set(paymentManager, "payButton", pay);

            // Grocery order: one container per item of the grocery library.
            GameObject order = Node("GroceryOrder", game, OFF_SCREEN, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
            Text("Title", order.transform, 0, 400, "Order groceries");
            GroceryItemContainer[] containers = new GroceryItemContainer[assets.GroceryLibrary.Items.Length];
            for (int i = 0; i < containers.Length; i++)
            {
                // Grocery items sit three to a row, 600 apart, from (-600, 200) and going down by
                // 300. Item 5 (i = 4) is at (0, -100).
                GameObject item = Node("Item" + (i + 1), order.transform, -600 + i % 3 * 600, 200 - i / 3 * 300, 500, 250);
                containers[i] = item.AddComponent<GroceryItemContainer>();
                Set(containers[i], "productImage", Node("Product", item.transform, 0, 60, 100, 100).AddComponent<Image>());
                Set(containers[i], "priceText", Text("Price", item.transform, 0, -20, ""));
                Set(containers[i], "amountText", Text("Amount", item.transform, 0, -80, ""));
                Set(containers[i], "increaseAmountButton", Button("Increase", item.transform, 100, -80, "+"));
                Set(containers[i], "decreaseAmountButton", Button("Decrease", item.transform, -100, -80, "-"));
            }
            GroceryOrderManager orderManager = order.AddComponent<GroceryOrderManager>();
            Set(orderManager, "groceryLibrary", assets.GroceryLibrary);
            Set(orderManager, "containers", containers);
            Set(orderManager, "totalPriceText", Text("Total", order.transform, 0, -350, ""));
            Set(orderManager, "makeOrderButton", Button("Order", order.transform, 0, -430, "Order"));
            Set(orderManager, "paymentEventTemplate", assets.GroceryTemplate);
            Panel(PanelTag.ORDER_MINIGAME, order, false);
        }

        private EventContainer EventPanel(string name, Transform game, PanelTag tag)
        {
            // Event panels take the upper half of the screen at y 270 and start at x 3000. Their
            // background image starts hidden.
            GameObject panel = Node(name, game, OFF_SCREEN, 270, SCREEN_WIDTH, 540);
            Transform node = panel.transform;
            EventContainer container = panel.AddComponent<EventContainer>();
            Image background = Node("Background", node, 0, 0, SCREEN_WIDTH, 540).AddComponent<Image>();
            background.gameObject.SetActive(false);
            Set(container, "backgroundImage", background);
            Set(container, "detailsBackgroundImage", Node("Details", node, 0, 0, 900, 400).AddComponent<Image>());
            Set(container, "screenTitle", Text("ScreenTitle", node, 0, 220, ""));
            Set(container, "titleText", Text("Title", node, 0, 120, ""));
            Set(container, "costText", Text("Cost", node, 0, 40, ""));
            Set(container, "descriptionText", Text("Description", node, 0, -40, ""));
            Panel(tag, panel, true);
            return container;
        }

        private PayForProductMinigame BuildPayMinigame(Transform canvas)
        {
            // The pay minigame puts its product at y 140. The count-change minigame uses 220,
            // which leaves room for its question at 0 and answers at -100.
            PayForProductMinigame minigame = Minigame<PayForProductMinigame>("PayMinigame", PanelTag.PAY_MINIGAME, canvas, 140, out Transform node);
            Set(minigame, "titleText", Text("Title", node, 0, 220, ""));
            Set(minigame, "tryPayingButton", Button("Pay", node, 0, -100, "Pay"));
            return minigame;
        }

        private CountChangeMinigame BuildCountChangeMinigame(Transform canvas)
        {
            CountChangeMinigame minigame = Minigame<CountChangeMinigame>("CountChangeMinigame", PanelTag.COUNT_CHANGE_MINIGAME, canvas, 220, out Transform node);
            QuestionnaireManager questionnaire = node.gameObject.AddComponent<QuestionnaireManager>();
            // The questionnaire's fields are public and set directly. The cast holds because Text
            // always adds a TextMeshProUGUI.
            questionnaire.questionText = (TextMeshProUGUI)Text("Question", node, 0, 0, "");
            questionnaire.answerButtons = new Button[4];
            questionnaire.answerTexts = new TextMeshProUGUI[4];
            for (int i = 0; i < 4; i++)
            {
                // Four answers at x -450, -150, 150 and 450. Each answer's text is the label
                // Button created.
                questionnaire.answerButtons[i] = Button("Answer" + (i + 1), node, -450 + i * 300, -100, "");
                questionnaire.answerTexts[i] = questionnaire.answerButtons[i].GetComponentsInChildren<TextMeshProUGUI>()[0];
            }
            return minigame;
        }

        /// <summary>
        /// A minigame's own inactive canvas with its sliding panel: product, cost and End button.
        /// </summary>
        private T Minigame<T>(string name, PanelTag tag, Transform canvas, float productY, out Transform node) where T : MonoBehaviour, new()
        {
            GameObject minigameCanvas = Node(name, canvas);
            // The minigame's own canvas starts inactive. Its panel is parked off screen in the
            // upper half, like the event panels.
            minigameCanvas.SetActive(false);
            GameObject panel = Node("Panel", minigameCanvas.transform, OFF_SCREEN, 270, SCREEN_WIDTH, 540);
            node = panel.transform;
            T minigame = minigameCanvas.AddComponent<T>();
            Set(minigame, "minigameCanvas", minigameCanvas.AddComponent<Canvas>());
            Set(minigame, "productList", productList);
            Set(minigame, "productTitleText", Text("Product", node, 0, productY, ""));
            Set(minigame, "productImage", Node("ProductImage", node, -300, productY - 80, 150, 150).AddComponent<Image>());
            Set(minigame, "costText", Text("Cost", node, 0, productY - 80, ""));
            Set(minigame, "moneyDropZone", dropZone);
            Set(minigame, "endGameButton", Button("End", node, 700, 220, "End game"));
            // The minigame canvas is passed as owner, so the PanelController sits on that canvas
            // while the panel and the money table are what slide.
            Panel(tag, panel, true, minigameCanvas);
            return minigame;
        }

        private void BuildPopups(Transform canvas)
        {
            GameObject popups = Node("Popups", canvas);
            PopupManager popupManager = popups.AddComponent<PopupManager>();
            Image fade = Node("Fade", popups.transform, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT).AddComponent<Image>();
            // The fade starts as fully transparent black.
            fade.color = new Color(0, 0, 0, 0);
            Set(popupManager, "fadeImage", fade);
            Set(popupManager, "congratulationsSprite", assets.Sprite("congratulations"));

            // The popup templates sit under the inactive prefab holder, so they never appear on
            // screen themselves.
            GameObject textPrefab = Node("Text", prefabs, 0, 0, 800, 60);
            textPrefab.AddComponent<TextMeshProUGUI>();
            GameObject imagePrefab = Node("Image", prefabs, 0, 0, 200, 200);
            imagePrefab.AddComponent<Image>();
            Node("Icon", imagePrefab.transform, 0, 0, 180, 180).AddComponent<Image>();

            Set(popupManager, "largePopup", Popup("LargePopup", popups.transform, 0, 900, 600, textPrefab, imagePrefab));
            // The small popup sits at x 600 inside a zero-size slot at (650, 380). Its start is
            // 1250 from the centre, beyond the 960 half-width, so Show does not list it there.
            Transform smallSlot = Node("SmallPopupSlot", popups.transform, 650, 380, 0, 0).transform;
            PopupContainer small = Popup("SmallPopup", smallSlot, 600, 560, 220, textPrefab, imagePrefab);
            Set(popupManager, "smallPopup", small);
        }

        private PopupContainer Popup(string name, Transform parent, float x, float width, float height, GameObject textPrefab, GameObject imagePrefab)
        {
            GameObject popup = Node(name, parent, x, 0, width, height);
            Transform node = popup.transform;
            PopupContainer container = popup.AddComponent<PopupContainer>();
            // Layout derives from the popup's size. For the large popup (900 by 600), the title
            // sits at y 260, the content area is 900 by 440, and the buttons are at x ±225, y
            // -260.
            Set(container, "titleText", Text("Title", node, 0, height / 2 - 40, ""));
            Set(container, "contentParent", Node("Content", node, 0, 0, width, height - 160).transform);
            Set(container, "textPrefab", textPrefab);
            Set(container, "imagePrefab", imagePrefab);
            Button left = Button("LeftButton", node, -width / 4, 40 - height / 2, "");
            Button right = Button("RightButton", node, width / 4, 40 - height / 2, "");
            Set(container, "leftButton", left);
            Set(container, "rightButton", right);
            Set(container, "leftButtonText", left.GetComponentsInChildren<TMP_Text>()[0]);
            Set(container, "rightButtonText", right.GetComponentsInChildren<TMP_Text>()[0]);
            return container;
        }

        /// <summary>
        /// A PanelController that slides the panel (and, for payment panels, the money table after
        /// it) between on and off screen, registered with the TransitionManager under its tag.
        /// </summary>
        private void Panel(PanelTag tag, GameObject panel, bool withMoneyTable, GameObject owner = null)
        {
            // With an owner the controller goes on the owner, but the slide target is still the
            // panel.
            PanelController controller = (owner ?? panel).AddComponent<PanelController>();
            RectTransform target = (RectTransform)panel.transform;
            // The on-screen position keeps the panel's y and moves x to 0. The off-screen position
            // is wherever the panel was built, so every panel must already be placed off screen
            // before this call.
            Vector3 onScreen = new Vector3(0, target.localPosition.y, 0);
            List<object> parts = new List<object>
            {
                Make(typeof(PanelController), "PanelData", "Target", target, "OnScreenPosition", onScreen, "OffScreenPosition", target.localPosition)
            };
            if (withMoneyTable)
            {
                // The money table's off-screen position is its built one, (0, -3300), and its
                // on-screen position is (0, -300).
                parts.Add(Make(typeof(PanelController), "PanelData", "Target", moneyTable, "OnScreenPosition", new Vector3(0, -300, 0), "OffScreenPosition", moneyTable.localPosition));
            }
            Set(controller, "panels", parts);
            Set(controller, "canvas", Canvas);
            // Registers the controller under its tag. The list reaches the TransitionManager when
            // BuildAll calls Set.
            panelEntries.Add(Make(typeof(TransitionManager), "PanelEntry", "Tag", tag, "Panel", controller));
        }

        private static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0)
        {
            GameObject node = new GameObject(name);
            // Parenting with false keeps the local values; the local position and size are then
            // set explicitly. Width and height default to 0.
            node.transform.SetParent(parent, false);
            node.transform.localPosition = new Vector3(x, y, 0);
            ((RectTransform)node.transform).sizeDelta = new Vector2(width, height);
            return node;
        }

        private static TMP_Text Text(string name, Transform parent, float x, float y, string text)
        {
            // Every label is 400 by 50, whatever its text.
            TMP_Text label = Node(name, parent, x, y, 400, 50).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        private static TMP_InputField Input(string name, Transform parent, float x, float y)
        {
            return Node(name, parent, x, y, 400, 60).AddComponent<TMP_InputField>();
        }

        private static Button Button(string name, Transform parent, float x, float y, string label)
        {
            // Each button gets an Image, the Button, and a child label named "Text". Callers rely
            // on that label by taking the first TMP_Text below the button.
            GameObject node = Node(name, parent, x, y, 240, 60);
            node.AddComponent<Image>();
            Button button = node.AddComponent<Button>();
            Text("Text", node.transform, 0, 0, label);
            return button;
        }

        /// <summary>
        /// Sets a serialized field by reflection, as Unity's deserializer does for private fields;
        /// a list value fills an array or List field of the field's own element type.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            FieldInfo info = Field(target.GetType(), field);
            // Conversion only happens when the value is a list that the field cannot take as is,
            // such as a List<object> of PanelData going into a List<PanelData> field. The element
            // type comes from the array type or the list's first generic argument.
            if (value is IList list && !info.FieldType.IsInstanceOfType(value))
            {
                System.Type element = info.FieldType.IsArray ? info.FieldType.GetElementType() : info.FieldType.GetGenericArguments()[0];
                IList converted = info.FieldType.IsArray ? System.Array.CreateInstance(element, list.Count) : (IList)System.Activator.CreateInstance(info.FieldType);
                // Elements are copied as they are, so one of the wrong type throws while filling
                // the new array or list.
                for (int i = 0; i < list.Count; i++)
                {
                    if (info.FieldType.IsArray)
                    {
                        converted[i] = list[i];
                    }
                    else
                    {
                        converted.Add(list[i]);
                    }
                }
                value = converted;
            }
            info.SetValue(target, value);
        }

        /// <summary>
        /// Makes a value of a private serializable struct nested in owner, from name/value pairs.
        /// </summary>
        private static object Make(System.Type owner, string nested, params object[] fields)
        {
            // A nested type of that name that is not found leaves type null, and CreateInstance
            // then throws.
            System.Type type = owner.GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic);
            object value = System.Activator.CreateInstance(type);
            // Arguments come in name and value pairs. An odd count runs past the end of the array
            // on the last name.
            for (int i = 0; i < fields.Length; i += 2)
            {
                Field(type, (string)fields[i]).SetValue(value, fields[i + 1]);
            }
            return value;
        }

        private static FieldInfo Field(System.Type type, string name)
        {
            // The lookup climbs the base types, because GetField on a type does not return private
            // fields declared in its base classes. If no type in the chain has the field, the
            // exception names it.
            for (System.Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    return info;
                }
            }
            throw new System.MissingFieldException(type.Name + "." + name);
        }
    }
}
