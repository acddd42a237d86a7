// The start: does the Unity player's part. It builds the scene, runs frames and routes a person's
// input, one command a line on standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using dorrono.unity.Eox;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class Session
    {
        public readonly Scene Scene;
        /// <summary>
        /// Controls numbered by the latest Show, in screen order; Find turns a number N into the
        /// entry at index N-1, so numbers refer to the last screen printed.
        /// </summary>
        private List<GameObject> _controls = new List<GameObject>();

        public Session()
        {
            Scene = Scene.Build();
            Host.RunFrame();
            // Two frames run before the first screen is printed or any command is read, so the
            // first listing comes after the built scene has run rather than straight after it was
            // built.
            Host.RunFrame();
        }

        public static void Main(string[] args)
        {
            var session = new Session();
            Console.WriteLine(session.Show());
            string line;
            // Reads commands until standard input ends or a line trims to quit; a blank line
            // becomes show inside Execute.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Console.WriteLine(session.Execute(line));
                }
                catch (Exception ex)
                {
                    // An exception from one command, such as an unknown name or a number that does
                    // not parse, is printed, and the loop goes on with the next line.
                    Console.WriteLine("Player: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs one command, then a frame, and returns the screen.
        /// </summary>
        public string Execute(string line)
        {
            // Splits on spaces with empty entries removed, so "tap   3" gives the words tap and 3.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string arg(int i) => i < words.Length ? words[i] : null;
            // Numbers parse with the invariant culture, so 0.5 means one half in any locale; a
            // missing word yields the fallback and a non-number throws FormatException.
            float num(int i, float fallback) => arg(i) == null ? fallback : float.Parse(arg(i), CultureInfo.InvariantCulture);
            switch (words.Length == 0 ? "show" : words[0])
            {
                case "show":
                    return Show();
                case "tap":
                    // "tap 4 3" taps control 4 three times; "tap 4" taps it once.
                    Tap(Find(arg(1)), (int)num(2, 1));
                    break;
                case "type":
                    // Every word after the target is joined back with single spaces, so "type 2
                    // hello world" sets the field's text to "hello world".
                    Find(arg(1)).GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
                    break;
                case "choose":
                    Find(arg(1)).GetComponent<Dropdown>().value = (int)num(2, 0);
                    break;
                case "drag":
                    Drag(Find(arg(1)), num(2, 0), num(3, 0), (int)num(4, 5));
                    break;
                case "pinch":
                    Pinch(num(1, 50));
                    break;
                case "scroll":
                    // The scroll axis is held for one frame and then zeroed, so the frame run
                    // after the switch sees no scroll.
                    Host.SetAxis("Mouse ScrollWheel", num(1, 0.1f));
                    Host.RunFrame();
                    Host.SetAxis("Mouse ScrollWheel", 0);
                    break;
                case "track":
                    // The word lost maps to NO_POSE; any other word is upper-cased and must then
                    // match a status name exactly, or Enum.Parse throws.
                    var status = arg(1).ToUpperInvariant() == "LOST" ? "NO_POSE" : arg(1).ToUpperInvariant();
                    Scene.Trackable.SetStatus((Vuforia.TrackableBehaviour.Status)Enum.Parse(typeof(Vuforia.TrackableBehaviour.Status), status));
                    break;
                case "link":
                    Scene.IntentController.Load(arg(1));
                    break;
                case "frames":
                    // The loop runs N-1 frames and the frame after the switch makes the Nth:
                    // "frames 3" runs three frames in all, and "frames 1" or "frames 0" runs only
                    // that last one.
                    for (int i = 1; i < num(1, 1); i++)
                    {
                        Host.RunFrame();
                    }
                    break;
                case "wait":
                    Wait();
                    break;
                default:
                    return "Player: commands: show, tap N|NAME [times], type N TEXT, choose N INDEX, drag N|NAME DX DY [steps], pinch PIXELS, scroll AMOUNT, track TRACKED|EXTENDED_TRACKED|DETECTED|LOST, link URL, frames N, wait, quit";
            }
            // Each command except show and the help text ends with one more frame, so the returned
            // screen shows the command's effect.
            Host.RunFrame();
            return Show();
        }

        public bool IsLoading
        {
            // The loading state is the active state of the loading indicator's base object.
            get { return Scene.LoadingBase.activeSelf; }
        }

        /// <summary>
        /// Runs frames until nothing has loaded for half a second (at most a minute).
        /// </summary>
        public void Wait()
        {
            var clock = Stopwatch.StartNew();
            var idle = Stopwatch.StartNew();
            // Each pass runs a frame and sleeps 10 ms; idle restarts whenever loading is seen, so
            // the loop ends after 500 ms in a row with no loading, or after 60 s in total.
            while (idle.ElapsedMilliseconds < 500 && clock.ElapsedMilliseconds < 60000)
            {
                Host.RunFrame();
                if (IsLoading)
                {
                    idle.Restart();
                }
                Thread.Sleep(10);
            }
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 30000)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < milliseconds)
            {
                Host.RunFrame();
                Thread.Sleep(10);
            }
            // The condition is checked again after the loop, so the result tells whether it held
            // at the end, not merely whether time ran out.
            return condition();
        }

        public GameObject Find(string target)
        {
            if (target == null)
            {
                throw new ArgumentException("what?");
            }
            // A number outside 1 to the count, such as 0 or 99, falls through to the label and
            // name lookups below.
            if (int.TryParse(target, out int number) && number >= 1 && number <= _controls.Count)
            {
                return _controls[number - 1];
            }
            // Show rebuilds the numbered list first, so labels are matched against the current
            // screen and not an older listing.
            Show();
            var all = Visible().ToList();
            // Labels of controls are tried before names of any visible object; both compare
            // case-insensitively, and among several matches the first in screen order is taken.
            return _controls.FirstOrDefault(c => string.Equals(Label(c), target, StringComparison.OrdinalIgnoreCase))
                ?? all.FirstOrDefault(go => string.Equals(go.name, target, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("nothing called " + target);
        }

        public void Tap(GameObject target, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                var button = target.GetComponent<Button>();
                var toggle = target.GetComponent<Toggle>();
                if (button != null)
                {
                    // A button's onClick listeners are invoked directly, without pointer events.
                    button.onClick.Invoke();
                }
                else if (toggle != null)
                {
                    // Setting isOn through the property flips the toggle and raises its
                    // onValueChanged event.
                    toggle.isOn = !toggle.isOn;
                }
                else
                {
                    // Other controls get a press, a release and a click at the screen centre, each
                    // routed by Send to the nearest handling object up the hierarchy.
                    var data = Pointer();
                    Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
                    Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
                    Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
                }
                // A frame runs between repeated taps but not after the last, because Execute runs
                // one after the command.
                if (i + 1 < times)
                {
                    Host.RunFrame();
                }
            }
        }

        /// <summary>
        /// A circle menu turns with the mouse's Y axis through OnMouseDrag; anything else gets the
        /// pointer's press, drag handlers and release.
        /// </summary>
        public void Drag(GameObject target, float dx, float dy, int steps = 5)
        {
            // A CircleMenuController on the target or on any ancestor selects the circle-menu
            // path; the left mouse button is held down on both paths.
            var circleMenu = target.GetComponentInParent<CircleMenuController>();
            Host.SetMouseButton(0, true);
            if (circleMenu != null)
            {
                for (int i = 0; i < steps; i++)
                {
                    // The drag is split evenly over the steps: dy 100 with 5 steps sets Mouse Y to
                    // 20 on each of five frames.
                    Host.SetAxis("Mouse X", dx / steps);
                    Host.SetAxis("Mouse Y", dy / steps);
                    circleMenu.OnMouseDrag();
                    Host.RunFrame();
                }
            }
            else
            {
                var data = Pointer();
                Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
                Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
                for (int i = 0; i < steps; i++)
                {
                    data.delta = new Vector2(dx / steps, dy / steps);
                    // The pointer starts at the screen centre and moves one step's share per
                    // frame, ending dx, dy away; the mouse position and axes follow it for code
                    // that reads input directly.
                    data.position += data.delta;
                    Host.SetMousePosition(data.position);
                    Host.SetAxis("Mouse X", dx / steps);
                    Host.SetAxis("Mouse Y", dy / steps);
                    Send<IDragHandler>(target, h => h.OnDrag(data));
                    Host.RunFrame();
                }
                Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
                Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            }
            // The axes go back to zero and the button is released, so later frames see no motion
            // and no press.
            Host.SetAxis("Mouse X", 0);
            Host.SetAxis("Mouse Y", 0);
            Host.SetMouseButton(0, false);
        }

        public void Pinch(float pixels)
        {
            var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // Two fingers sit on a horizontal line through the centre, 200 + pixels apart, each
            // having moved pixels/2 outward. With pixels 50 they are at centre ±125 after being at
            // ±100, so the gap grows from 200 to 250; a negative value pinches in.
            var spread = new Vector2(100 + pixels / 2, 0);
            var delta = new Vector2(pixels / 2, 0);
            Host.SetTouches(
                new Touch { fingerId = 0, position = center - spread, deltaPosition = Vector2.zero - delta, phase = TouchPhase.Moved },
                new Touch { fingerId = 1, position = center + spread, deltaPosition = delta, phase = TouchPhase.Moved });
            Host.RunFrame();
            // Clearing the touches after that single frame ends the gesture.
            Host.SetTouches();
        }

        private PointerEventData Pointer()
        {
            // Synthetic pointer events act at the screen centre, and the mouse is moved there too;
            // the event data is made without an event system.
            var position = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Host.SetMousePosition(position);
            return new PointerEventData(null) { position = position, pressPosition = position };
        }

        /// <summary>
        /// As Unity's event system does: the first object up from the target that handles the event
        /// gets it, on each of its handlers.
        /// </summary>
        private static void Send<T>(GameObject target, Action<T> call)
        {
            // Walks from the target up through its parents; if no object on the way has a handler
            // of T, nothing is called.
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<MonoBehaviour>().OfType<T>().ToList();
                if (handlers.Count > 0)
                {
                    handlers.ForEach(call);
                    return;
                }
            }
        }

        private static IEnumerable<GameObject> Visible()
        {
            // Depth-first in hierarchy order: roots are pushed reversed and children from last to
            // first, so the first root and each first child pop first. Only activeSelf is checked,
            // so an inactive object hides its whole subtree, and null roots are skipped.
            var stack = new Stack<GameObject>(Host.RootObjects.Where(r => r != null && r.activeSelf).Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                yield return go;
                for (int i = go.transform.childCount - 1; i >= 0; i--)
                {
                    var child = go.transform.GetChild(i).gameObject;
                    if (child.activeSelf)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        private static bool IsControl(GameObject go)
        {
            // A control is any selectable object, or any object with a click, press or drag
            // handler.
            return go.GetComponent<Selectable>() != null
                || go.GetComponents<MonoBehaviour>().Any(c => c is IPointerClickHandler || c is IPointerDownHandler || c is IDragHandler);
        }

        private static IMenuItem MenuItemOf(GameObject go)
        {
            foreach (var controller in UnityEngine.Object.FindObjectsOfType<CircleMenuController>())
            {
                // Searches the items of every circle menu in the scene for the one shown by this
                // object; a null Menu or a null item list is passed over.
                var item = controller.Menu?.GetMenuItems()?.FirstOrDefault(i => i.GameObject == go);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// What a person sees on a control: its label, or the name of the item or picture it shows.
        /// </summary>
        public static string Label(GameObject go)
        {
            // The checks run in order: close button, circle-menu item name, first non-empty Text
            // on the object or its children, and finally the object's own name.
            if (go.GetComponent<CircleMenuCloseButton>() != null)
            {
                return "close";
            }
            var item = MenuItemOf(go);
            if (item != null)
            {
                return item.Name;
            }
            var text = go.GetComponentInChildren<Text>();
            return text != null && !string.IsNullOrEmpty(text.text) ? text.text : go.name;
        }

        private static string Describe(GameObject go)
        {
            var label = Label(go);
            var picture = go.GetComponent<Image>()?.sprite?.texture?.name;
            var dropdown = go.GetComponent<Dropdown>();
            // Toggle, input field, slider and dropdown are checked in that order, and the first
            // one found adds its value to the label.
            if (go.GetComponent<Toggle>() is Toggle toggle)
            {
                return label + ": " + (toggle.isOn ? "on" : "off");
            }
            if (go.GetComponent<InputField>() is InputField input)
            {
                return label + ": \"" + input.text + "\"";
            }
            if (go.GetComponent<Slider>() is Slider slider)
            {
                return label + ": " + slider.value.ToString(CultureInfo.InvariantCulture);
            }
            if (dropdown != null)
            {
                // Shows the chosen option and then all options; VSync at value 0 prints "VSync:
                // Don't Sync (Don't Sync | Every V Blank | Every Second V Blank)", and a dropdown
                // with no options prints "-" with empty parentheses.
                return label + ": " + (dropdown.options.Count > 0 ? dropdown.options[dropdown.value].text : "-")
                    + " (" + string.Join(" | ", dropdown.options.Select(o => o.text)) + ")";
            }
            // Only objects with none of the value types above show the texture name of their
            // image's sprite.
            return string.IsNullOrEmpty(picture) ? label : label + " (picture " + picture + ")";
        }

        private static string ColorName(Color c)
        {
            // Only whether each channel is zero counts: (1, 0.5, 0) is yellow, (0, 1, 0) is green
            // and (1, 0, 0) is red, while (1, 1, 1) and black both read as white.
            if (c.r > 0 && c.g > 0 && c.b == 0)
            {
                return "yellow";
            }
            return c.g > 0 && c.r == 0 ? "green" : c.r > 0 && c.g == 0 ? "red" : "white";
        }

        /// <summary>
        /// Numbers each visible control and lists the visible texts, the loading indicator, the
        /// model, the active camera and the status light.
        /// </summary>
        public string Show()
        {
            var sb = new StringBuilder();
            // The list is rebuilt on each call, so numbering starts at 1 again and follows the
            // current screen order.
            _controls = new List<GameObject>();
            foreach (var go in Visible())
            {
                // Controls get a number; a plain text is listed indented under its object name
                // unless its parent is a control, whose label already shows it.
                if (IsControl(go))
                {
                    _controls.Add(go);
                    sb.AppendLine("[" + _controls.Count + "] " + Describe(go));
                }
                else if (go.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text) && go.transform.parent != null && !IsControl(go.transform.parent.gameObject))
                {
                    // Continuation lines of a multi-line text are indented further, so they stay
                    // under their entry.
                    sb.AppendLine("    " + go.name + ": " + text.text.Replace("\n", "\n      "));
                }
            }
            sb.AppendLine("Loading: " + (IsLoading ? "yes" : "no"));
            var model = Scene.GenericController.GenericObject;
            if (model != null)
            {
                // Inactive mesh renderers are included, so hidden parts of the model are listed
                // too.
                var parts = model.GetComponentsInChildren<MeshRenderer>(true)
                    .Select(r => r.gameObject.name + (r.material != null ? " (" + r.material.name + ")" : string.Empty));
                sb.AppendLine("Model: " + model.name + "; parts: " + string.Join(", ", parts) + "; scale: " + model.transform.localScale);
            }
            // Camera.main finds an enabled camera tagged MainCamera, so this shows which of the
            // two tagged cameras is currently active.
            sb.AppendLine("Camera: " + (Camera.main != null ? Camera.main.gameObject.name : "none"));
            // A hidden light prints hidden; otherwise ColorName turns its image colour into a
            // name.
            sb.AppendLine("Status light: " + (Scene.Ampel.activeSelf ? ColorName(Scene.Ampel.GetComponent<Image>().color) : "hidden"));
            return sb.ToString();
        }
    }
}
