// Stand-in for the Unity engine: the console as screen, keyboard and mouse. Commands come from Execute or from
// standard input (read on a background thread and run at the start of each frame).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ConsoleDevice
    {
        const string Help = "Commands: show | click LABEL | type FIELD TEXT | key KEYCODE down|up|tap | axis NAME VALUE | mouse X Y | quit";

        static readonly ConcurrentQueue<string> queued = new ConcurrentQueue<string>();

        /// <summary>Starts a background thread that queues the lines of standard input; it stops at end of input.</summary>
        public static void ReadStandardInput()
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    queued.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>Runs the queued lines; called by Input.BeginFrame. A failing command is logged, as a UI event would be.</summary>
        internal static void ExecuteQueued()
        {
            string line;
            while (queued.TryDequeue(out line))
            {
                try
                {
                    Execute(line);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Runs one command line now.</summary>
        public static void Execute(string command)
        {
            string rest = command.TrimEnd('\r', '\n');
            string verb = Take(ref rest).ToLowerInvariant();
            KeyCode key;
            float x, y;
            switch (verb)
            {
                case "":
                    return;
                case "show":
                    foreach (GameObject root in Roots())
                        Show(root, 0);
                    return;
                case "click":
                    Click(Unquote(rest.Trim()));
                    return;
                case "type":
                    string field = Take(ref rest);
                    TypeText(field, rest);
                    return;
                case "key":
                    string keyName = Take(ref rest);
                    string action = Take(ref rest).ToLowerInvariant();
                    if (!Enum.TryParse(keyName, true, out key))
                    {
                        Console.Out.WriteLine("Unknown key: " + keyName);
                        return;
                    }
                    if (action == "down" || action == "tap")
                        Input.ChangeKey(key, true, 0);
                    else if (action == "up")
                        Input.ChangeKey(key, false, 0);
                    else
                        Console.Out.WriteLine(Help);
                    if (action == "tap")
                        Input.ChangeKey(key, false, 1);
                    return;
                case "axis":
                    string axisName = Take(ref rest);
                    if (Number(Take(ref rest), out x))
                        Input.SetAxis(axisName, x);
                    return;
                case "mouse":
                    if (Number(Take(ref rest), out x) && Number(Take(ref rest), out y))
                        Input.mousePosition = new Vector3(x, y, 0f);
                    return;
                case "quit":
                    Application.Quit();
                    return;
                default:
                    Console.Out.WriteLine(Help);
                    return;
            }
        }

        /// <summary>Takes the next word (or "quoted words") off the line.</summary>
        static string Take(ref string rest)
        {
            rest = rest.TrimStart();
            bool quoted = rest.StartsWith("\"");
            int start = quoted ? 1 : 0;
            int end = rest.IndexOf(quoted ? '"' : ' ', start);
            if (end < 0)
                end = rest.Length;
            string word = rest.Substring(start, end - start);
            rest = end + 1 < rest.Length ? rest.Substring(end + 1) : "";
            if (quoted && rest.StartsWith(" "))
                rest = rest.Substring(1);
            return word;
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }

        static bool Number(string s, out float value)
        {
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return true;
            Console.Out.WriteLine(Help);
            return false;
        }

        static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (Object o in Engine.FindAll(typeof(GameObject)))
                if (((GameObject)o).transform.parent == null)
                    roots.Add((GameObject)o);
            return roots;
        }

        /// <summary>The active objects in hierarchy order (the later, the more on top).</summary>
        static List<GameObject> Walk()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in Roots())
                Walk(root, all);
            return all;
        }

        static void Walk(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy)
                    Walk(child.gameObject, all);
        }

        /// <summary>The first enabled component of that type on the object, or null.</summary>
        static T Find<T>(GameObject go) where T : Behaviour
        {
            foreach (T c in go.GetComponents<T>())
                if (c.enabled)
                    return c;
            return null;
        }

        /// <summary>The non-empty texts of the enabled Text components on the object and under it.</summary>
        static List<string> Texts(GameObject go)
        {
            List<string> texts = new List<string>();
            foreach (Text t in go.GetComponentsInChildren<Text>())
                if (t.enabled && !string.IsNullOrEmpty(t.text))
                    texts.Add(t.text);
            return texts;
        }

        static string Label(GameObject go)
        {
            List<string> texts = Texts(go);
            return texts.Count > 0 ? string.Join(" | ", texts) : go.name;
        }

        /// <summary>Prints the object's UI component and walks its children; the texts inside a button, toggle
        /// or input field are shown on that control's line.</summary>
        static void Show(GameObject go, int depth)
        {
            string indent = new string(' ', depth * 2);
            Button button = Find<Button>(go);
            Toggle toggle = Find<Toggle>(go);
            InputField field = Find<InputField>(go);
            Text text = Find<Text>(go);
            bool control = true;
            if (button != null)
                Print(indent, "Button " + Label(go) + (button.interactable ? "" : " (disabled)"));
            else if (toggle != null)
                Print(indent, "Toggle " + Label(go) + ": " + (toggle.isOn ? "on" : "off"));
            else if (field != null)
                Print(indent, "InputField " + go.name + ": \"" + field.text + "\""
                    + (field.placeholder is Text placeholder ? " (placeholder: " + placeholder.text + ")" : ""));
            else
            {
                control = false;
                if (text != null)
                    Print(indent, "Text: " + text.text);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy)
                    ShowControls(child.gameObject, depth + 1, control);
        }

        static void ShowControls(GameObject go, int depth, bool insideControl)
        {
            if (!insideControl || Find<Selectable>(go) != null)
                Show(go, depth);
            else
                foreach (Transform child in go.transform)
                    if (child.gameObject.activeInHierarchy)
                        ShowControls(child.gameObject, depth + 1, true);
        }

        static void Print(string indent, string line)
        {
            Console.Out.WriteLine(indent + line.Replace("\n", "\n" + indent));
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static bool Matches(GameObject go, string label)
        {
            return Same(Label(go), label) || Same(go.name, label) || Texts(go).Exists(t => Same(t, label));
        }

        /// <summary>Clicks the active, interactable button or toggle with that label; the one on top wins.</summary>
        static void Click(string label)
        {
            Selectable target = null;
            foreach (GameObject go in Walk())
            {
                Selectable s = (Selectable)Find<Button>(go) ?? Find<Toggle>(go);
                if (s != null && s.interactable && Matches(go, label))
                    target = s;
            }
            if (target is Button button)
            {
                EventSystem system = EventSystem.current;
                if (system != null)
                    system.SetSelectedGameObject(button.gameObject);
                // The click invokes onClick directly and sends no pointer events, whereas a real
                // Unity click reaches the button through its OnPointerClick handler.
                button.onClick.Invoke();
            }
            else if (target is Toggle toggle)
                toggle.isOn = !toggle.isOn;
            else
                Console.Out.WriteLine("Nothing to click: " + label);
        }

        /// <summary>Types into the active input field with that name or placeholder text, as a user ending an edit.</summary>
        static void TypeText(string fieldName, string text)
        {
            InputField target = null;
            foreach (GameObject go in Walk())
            {
                InputField field = Find<InputField>(go);
                if (field != null && (Same(go.name, fieldName) || (field.placeholder is Text p && Same(p.text, fieldName))))
                    target = field;
            }
            if (target == null)
            {
                Console.Out.WriteLine("No input field: " + fieldName);
                return;
            }
            target.text = text;
        }
    }
}
