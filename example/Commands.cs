// The start's screen and input: prints what a player would see and delivers the clicks, typing
// and drags that a player gives, as the engine would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Money;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Turns text commands into engine actions on the built scene. Objects are addressed by the
    /// paths PathOf makes, which Show prints and Find resolves.
    /// </summary>
    public class Commands
    {
        public const string HELP = "Commands: show | click PATH | type PATH TEXT | toggle PATH on|off | select PATH INDEX | drag PATH TARGET | wait SECONDS | quit";

        private readonly GameScene scene;

        public Commands(GameScene scene)
        {
            this.scene = scene;
        }

        /// <summary>
        /// Runs one command line; returns false on quit.
        /// </summary>
        public bool Execute(string line)
        {
            // Splitting into at most three parts keeps the spaces in the last argument. For
            // example, "type Canvas/Login/Username Ann Lee" gives "type", the path, and "Ann Lee".
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            try
            {
                // Missing words, unparsable numbers and unknown paths end in exceptions. The catch
                // filter below turns those into a printed message instead of ending the loop;
                // other exception types still propagate.
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "show":
                        Console.Write(Show());
                        break;
                    case "wait":
                        // Seconds are parsed with the invariant culture, so "0.5" is read the same
                        // on any locale.
                        Engine.RunFor(double.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "click":
                        Click(Find(words[1]));
                        break;
                    case "type":
                        // "type PATH" with no text clears the field.
                        Find(words[1]).GetComponent<TMP_InputField>().text = words.Length > 2 ? words[2] : "";
                        break;
                    case "toggle":
                        // Any word other than "on" turns the toggle off.
                        Find(words[1]).GetComponent<Toggle>().isOn = words[2] == "on";
                        break;
                    case "select":
                        Find(words[1]).GetComponent<TMP_Dropdown>().value = int.Parse(words[2]);
                        break;
                    case "drag":
                        Drag(Find(words[1]), Find(words[2]));
                        break;
                    default:
                        Console.WriteLine(HELP);
                        break;
                }
            }
            catch (Exception exception) when (exception is ArgumentException || exception is IndexOutOfRangeException || exception is FormatException || exception is NullReferenceException)
            {
                Console.WriteLine("Can't do that: " + exception.Message);
            }
            return true;
        }

        /// <summary>
        /// Each active object on screen with a text, input, toggle, dropdown, button or picture,
        /// and each note and coin, with its path; a note or coin also says whether it lies in the
        /// wallet or in the drop zone.
        /// </summary>
        public string Show()
        {
            StringBuilder screen = new StringBuilder();
            // Walks each root depth-first, with children in transform order, so the listing
            // follows the hierarchy.
            foreach (GameObject root in Roots())
            {
                Show(root, screen);
            }
            return screen.ToString();
        }

        public GameObject Find(string path)
        {
            // A linear scan of every engine object. Objects that are not active in the hierarchy
            // are never matched, so anything under a hidden panel gives the error below.
            foreach (GameObject candidate in Engine.Objects)
            {
                if (candidate.activeInHierarchy && PathOf(candidate) == path)
                {
                    return candidate;
                }
            }
            throw new ArgumentException("nothing on screen at " + path);
        }

        /// <summary>
        /// Builds the path from the root down. A name gets "#n" when it is the n-th sibling with
        /// that name, counting itself. The first of two children named "Text" is "Button/Text", the
        /// second "Button/Text#2".
        /// </summary>
        public static string PathOf(GameObject gameObject)
        {
            Transform parent = gameObject.transform.parent;
            List<GameObject> siblings = parent == null ? Roots() : Children(parent);
            int sameName = 0;
            // Siblings are counted only up to the object itself, so later duplicates do not change
            // an earlier sibling's path.
            foreach (GameObject sibling in siblings)
            {
                if (sibling.name == gameObject.name)
                {
                    sameName++;
                }
                if (sibling == gameObject)
                {
                    break;
                }
            }
            string name = sameName > 1 ? gameObject.name + "#" + sameName : gameObject.name;
            return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
        }

        private void Show(GameObject gameObject, StringBuilder screen)
        {
            if (!gameObject.activeInHierarchy)
            {
                // Returning here also skips the children, since none of them can be active in the
                // hierarchy.
                return;
            }
            Vector3 position = gameObject.transform.position;
            string description = Describe(gameObject);
            // Only objects inside the 1920 by 1080 rect centred on the origin are listed. A panel
            // parked at x 3000 fails the check (3000 > 960), and so do its children, though they
            // are still visited.
            if (description != null && Mathf.Abs(position.x) <= GameScene.SCREEN_WIDTH / 2 && Mathf.Abs(position.y) <= GameScene.SCREEN_HEIGHT / 2)
            {
                screen.AppendLine(PathOf(gameObject) + "  " + description);
            }
            foreach (GameObject child in Children(gameObject.transform))
            {
                Show(child, screen);
            }
        }

        // A note or coin keeps the parent it had when it was laid down, so where it lies is told by
        // its position against the wallet's and the drop zone's rects.
        private string AreaOf(Vector3 position)
        {
            // The drop zone is checked first, so a position inside both rects counts as the drop
            // zone.
            if (Inside(position, scene.DropZoneArea))
            {
                return " in the drop zone";
            }
            return Inside(position, scene.WalletArea) ? " in the wallet" : "";
        }

        private static bool Inside(Vector3 position, RectTransform area)
        {
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right. Corner 0
            // gives the minimum and corner 2 the maximum, and both edges count as inside.
            Vector3[] corners = new Vector3[4];
            area.GetWorldCorners(corners);
            return position.x >= corners[0].x && position.x <= corners[2].x && position.y >= corners[0].y && position.y <= corners[2].y;
        }

        private string Describe(GameObject gameObject)
        {
            // The checks run in order and the first match wins, so a coin with an Image is shown
            // as money, not as a picture.
            if (gameObject.TryGetComponent(out MoneyGameObject money))
            {
                return (money.MoneyDenomination.IsCoin ? "[coin " : "[note ") + money.MoneyDenomination.Name + "]" + AreaOf(gameObject.transform.position);
            }
            if (gameObject.TryGetComponent(out Button button))
            {
                // The first TMP_Text below the button is its label, which is why the plain-text
                // check further down skips text whose parent is a button.
                return "[button] " + button.GetComponentsInChildren<TMP_Text>()[0].text + (button.interactable ? "" : " (disabled)");
            }
            if (gameObject.TryGetComponent(out Toggle toggle))
            {
                return "[toggle] " + (toggle.isOn ? "on" : "off");
            }
            if (gameObject.TryGetComponent(out TMP_Dropdown dropdown))
            {
                List<string> options = dropdown.options.ConvertAll(option => option.text);
                // value indexes the option texts; with no options the current text is empty.
                return "[dropdown] " + (options.Count > 0 ? options[dropdown.value] : "") + " (options: " + string.Join(", ", options) + ")";
            }
            if (gameObject.TryGetComponent(out TMP_InputField input))
            {
                return "[input] " + input.text;
            }
            Transform parent = gameObject.transform.parent;
            if (gameObject.TryGetComponent(out TMP_Text text) && text.text != "" && (parent == null || !parent.TryGetComponent(out Button _)))
            {
                // Line breaks are replaced so each object stays on one output line.
                return text.text.Replace(Environment.NewLine, " | ");
            }
            if (gameObject.TryGetComponent(out Image image) && image.sprite != null)
            {
                return "[picture " + image.sprite.name + "]";
            }
            return null;
        }

        private static void Click(GameObject gameObject)
        {
            Button button = gameObject.GetComponent<Button>();
            // A disabled button is refused here, so a click never reaches its listeners.
            if (button == null || !button.interactable)
            {
                throw new ArgumentException(PathOf(gameObject) + " is not a button that can be clicked");
            }
            // The listeners run through Invoke, so a script's exception is logged and the command
            // still returns normally.
            Invoke(() => button.onClick.Invoke());
        }

        /// <summary>
        /// Carries the object onto the middle of the target through its drag handlers.
        /// </summary>
        private void Drag(GameObject gameObject, GameObject target)
        {
            if (gameObject.GetComponent<IDragHandler>() == null)
            {
                throw new ArgumentException(PathOf(gameObject) + " can't be dragged");
            }
            // Begin, one drag and end are sent in the engine's order. A missing begin or end
            // handler throws inside Invoke, where it is only logged.
            Invoke(() => gameObject.GetComponent<IBeginDragHandler>().OnBeginDrag(new PointerEventData()));
            RectTransform targetRect = (RectTransform)target.transform;
            // The distance runs from the object's world position to the world point of the target
            // rect's centre.
            Vector3 distance = targetRect.TransformPoint(targetRect.rect.center) - gameObject.transform.position;
            // The whole move is delivered as one drag step, with the world distance multiplied by
            // the canvas scaleFactor as the pointer delta.
            Invoke(() => gameObject.GetComponent<IDragHandler>().OnDrag(new PointerEventData { delta = distance * scene.Canvas.scaleFactor }));
            Invoke(() => gameObject.GetComponent<IEndDragHandler>().OnEndDrag(new PointerEventData()));
        }

        // A script's exception is logged and the game goes on, as in the engine.
        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
            }
        }

        private static List<GameObject> Roots()
        {
            // Copies the engine's object list and keeps those without a parent, in that list's
            // order. This order is also the sibling order PathOf uses for roots.
            return new List<GameObject>(Engine.Objects).FindAll(gameObject => gameObject.transform.parent == null);
        }

        private static List<GameObject> Children(Transform parent)
        {
            List<GameObject> children = new List<GameObject>();
            // Children are listed in child-index order, which PathOf relies on to number
            // same-named siblings.
            for (int i = 0; i < parent.childCount; i++)
            {
                children.Add(parent.GetChild(i).gameObject);
            }
            return children;
        }
    }
}
