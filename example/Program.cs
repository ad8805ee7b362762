/*
 * Plays the game without a player, from text commands. Main calls Start once to reset the host,
 * build the assets, register the scenes and run the main menu's first frame. It then passes each
 * standard-input line to Run until input ends, and finally disposes the material factory that the
 * level made. Run turns each command into host calls such as key presses, waits, mouse aims and
 * button clicks, and writes "cannot read" for any line it rejects.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {

    /// <summary>
    /// Starts the game as the engine would and plays it from commands on standard input.
    /// </summary>
    public static class Program {

        public static void Main() {
            Start();
            string line;
            while ((line = Console.In.ReadLine()) != null) {
                Run(line, Console.Out);
            }
            // Materials is set only once the level has been built, so it can still be null here.
            if (Scenes.Materials != null) {
                Scenes.Materials.Dispose();
            }
        }

        /// <summary>
        /// A fresh engine: the assets, the scenes, then the main menu's first frame.
        /// </summary>
        public static void Start() {
            // Assets are built before the scenes are registered and loaded, because the scene
            // builders read the Assets fields. Step then runs the menu's first frame.
            Host.Reset();
            // The mouse starts at the center of the screen.
            Host.MousePosition = new Vector3(Host.ScreenWidth / 2f, Host.ScreenHeight / 2f, 0f);
            Assets.Build();
            Scenes.Register();
            SceneManager.LoadScene("MainMenu");
            Host.Step();
        }

        /// <summary>
        /// Runs one command line; a line it can't read is said and skipped.
        /// </summary>
        public static void Run(string line, TextWriter output) {
            // Empty entries are removed, so extra spaces don't change a command. A first word
            // starting with # turns the whole line into a comment.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) {
                return;
            }
            // rest is every word after the command, joined again with single spaces; for example,
            // "aim Old Wall" gives "Old Wall".
            string rest = string.Join(" ", words, 1, words.Length - 1);
            float number;
            switch (words[0]) {
                case "wait":
                    // Parsing with the invariant culture reads "0.5" the same way in any locale.
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) break;
                    Host.Wait(number);
                    return;
                case "hold":
                case "press":
                    // For press, every word after the command names keys. For hold, the last word
                    // is the time, so "hold W+A 0.5" holds W and A for 0.5. Keys are joined by +,
                    // and a key that ParseKey can't read comes back null and rejects the line.
                    KeyCode?[] keys = Array.ConvertAll((words[0] == "press" ? rest : string.Join(" ", words, 1, words.Length - 2)).Split('+'), Host.ParseKey);
                    number = 0f;
                    if (Array.Exists(keys, key => key == null) || (words[0] == "hold" && !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))) break;
                    // All keys go down together, stay down for one step or for the held time, then
                    // all come up again, so no key is left pressed after the command.
                    foreach (KeyCode? key in keys) Host.SetKey(key.Value, true);
                    if (words[0] == "press") {
                        Host.Step();
                    } else {
                        Host.Wait(number);
                    }
                    foreach (KeyCode? key in keys) Host.SetKey(key.Value, false);
                    return;
                case "aim":
                    GameObject target = Host.Find(rest);
                    if (target == null) break;
                    // The mouse moves to where the named object shows on screen, seen through the
                    // main camera.
                    Host.MousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
                    return;
                case "click":
                    Button button = FindButton(rest);
                    if (button == null) break;
                    button.onClick.Invoke();
                    return;
                case "hover":
                    GameObject hovered = Host.Find(rest);
                    if (hovered == null) break;
                    // Every pointer-enter handler on the object is called with a new event, as if
                    // the pointer had entered it.
                    foreach (IPointerEnterHandler handler in hovered.GetComponents<IPointerEnterHandler>()) {
                        handler.OnPointerEnter(new PointerEventData());
                    }
                    return;
                case "slide":
                    GameObject sliderObject = Host.Find(string.Join(" ", words, 1, words.Length - 2));
                    if (sliderObject == null || sliderObject.GetComponent<Slider>() == null) break;
                    if (!float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out number)) break;
                    sliderObject.GetComponent<Slider>().value = number;
                    return;
                case "state":
                    State.Print(output);
                    return;
            }
            output.WriteLine("cannot read: " + line.Trim());
        }

        /// <summary>
        /// A button a player could click, by its object's name, or by the text on it (the dialogue's choices).
        /// </summary>
        static Button FindButton(string name) {
            // Returns the first match in SceneObjects order and skips inactive objects and objects
            // under a non-interactable CanvasGroup. The object's name is tried before its label.
            // Both Text and TextMeshProUGUI labels are checked, including one on the object
            // itself.
            foreach (GameObject each in Host.SceneObjects) {
                Button button = each.GetComponent<Button>();
                if (button == null || !each.activeInHierarchy || !Interactable(each.transform)) continue;
                if (each.name == name) return button;
                Text text = each.GetComponentInChildren<Text>();
                TMPro.TextMeshProUGUI label = each.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                if ((text != null && text.text == name) || (label != null && label.text == name)) return button;
            }
            return null;
        }

        /// <summary>
        /// False when a CanvasGroup on the object or above it has interactable off, as Unity's UI takes no click there.
        /// </summary>
        static bool Interactable(Transform each) {
            // The walk starts at the object itself and climbs to the root.
            for (; each != null; each = each.parent) {
                CanvasGroup group = each.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }
    }
}
