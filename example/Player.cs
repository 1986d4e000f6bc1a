/*
 * Drives the game from typed commands. Start resets the host, registers the scene builders, loads
 * the menu scene and runs one second of game time. Do carries out one command on whatever objects
 * are active and returns how many seconds of game time the caller should run next. Screen turns
 * the visible TextMeshPro texts and dropdowns into lines. Program.cs passes Do's result and
 * FrameStep to Host.Run after each input line, until input ends or hasQuit turns true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Dorberen;
using GarnoLio.LowPolyFencePack;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The host's part: starts the engine on the menu scene, carries out what the player types and
    /// reads back what the screen shows.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// Passed to Host.Run every time game time is run, both in Start and in Program.cs.
        /// </summary>
        public const float FrameStep = 0.02f;
        /// <summary>
        /// Returned by Do after any command that acted; wait returns its own count instead, and a
        /// failed command returns 0.
        /// </summary>
        public const float SecondsPerLine = 3f;

        /// <summary>
        /// Set by the Application.quitting handler added in Start; once it is true, Program.cs
        /// stops reading input and printing the screen.
        /// </summary>
        public static bool hasQuit { get; private set; }

        public static void Start()
        {
            Host.Reset();
            hasQuit = false;
            // The builders are registered before the menu scene is loaded by name two lines below.
            Scenes.Register();
            Application.quitting += () => hasQuit = true;
            SceneManager.LoadScene("Menu");
            Host.Run(1f, FrameStep);
        }

        /// <summary>An active object's component by the object's name.</summary>
        public static T Find<T>(string name) where T : Component
        {
            // Only active objects are searched. When several share the name, the first one
            // returned wins; null comes back when none matches.
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        }

        /// <summary>Carries out one line; returns the seconds of game time to run after it.</summary>
        public static float Do(string line)
        {
            // Runs of spaces are dropped, so 'click   Play' gives verb click and name Play. A
            // blank line leaves verb empty and falls to the unknown-command case.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : string.Empty;
            string name = words.Length > 1 ? words[1] : string.Empty;
            switch (verb)
            {
                case "click":
                    Button button = Find<Button>(name);
                    if (button == null) return Report("no button " + name + " on screen");
                    // Invoking onClick directly runs the button's listeners without any pointer
                    // event.
                    button.onClick.Invoke();
                    break;
                case "pick":
                    TMP_Dropdown dropdown = Find<TMP_Dropdown>(name);
                    if (dropdown == null || words.Length < 3 || !int.TryParse(words[2], out int index))
                    {
                        return Report("pick needs a dropdown on screen and an index");
                    }
                    // Example: 'pick Student 2' sets the Student dropdown to its third option, as
                    // a player choosing it would.
                    dropdown.value = index;
                    break;
                case "win":
                case "lose":
                    MicrogameInstance instance = Object.FindObjectOfType<MicrogameInstance>();
                    if (instance == null) return Report("no microgame is waiting for a result");
                    // Raises the instance's OnMicrogameEnded with true for win and false for lose.
                    instance.EndMicrogame(verb == "win");
                    break;
                case "water":
                    FireCollidar fire = Object.FindObjectOfType<FireCollidar>();
                    if (fire == null) return Report("no fire to throw water on");
                    // Calls the fire's OnTriggerEnter with the collider of the object named Water,
                    // as if that object had entered the fire.
                    fire.gameObject.SendMessage("OnTriggerEnter", Find<Collider>("Water"));
                    break;
                case "door":
                    DoorToggle door = Object.FindObjectOfType<DoorToggle>();
                    if (door == null) return Report("no door to click");
                    door.gameObject.SendMessage("OnMouseDown");
                    // The angle is read right after the click, before any more game time runs.
                    Console.WriteLine("door hinge at " + Find<Transform>("Hinge").localEulerAngles.y + " degrees");
                    break;
                case "wait":
                    // Invariant culture makes '1.5' parse the same on every machine. The count
                    // replaces SecondsPerLine, so 'wait 0' runs no time.
                    if (!float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        return Report("wait needs seconds");
                    }
                    return seconds;
                default:
                    return Report("unknown command '" + line + "'");
            }
            return SecondsPerLine;
        }

        /// <summary>
        /// Prints the problem and returns 0, so the caller runs no game time after a failed line.
        /// </summary>
        private static float Report(string message)
        {
            Console.WriteLine(message);
            return 0f;
        }

        /// <summary>The loaded scenes, then each text and dropdown a player can see, by its object's name.</summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder("scenes:");
            // The header comes first with one name per loaded scene, for example 'scenes: Menu'.
            for (int i = 0; i < SceneManager.sceneCount; i++) screen.Append(' ').Append(SceneManager.GetSceneAt(i).name);
            screen.AppendLine();
            // Only active objects are returned, so texts under an inactive object are left out.
            // Lines follow the order FindObjectsOfType gives.
            foreach (Component component in Object.FindObjectsOfType<Component>())
            {
                if (!IsVisible(component.transform)) continue;
                if (component is TextMeshProUGUI text) screen.AppendLine("  " + text.name + ": " + text.text);
                if (component is TMP_Dropdown dropdown)
                {
                    // Each option is numbered by its index, the same number pick takes. A dropdown
                    // on option 1 of Alice and Bob prints '  Student: Bob [0 Alice, 1 Bob]'.
                    string[] options = dropdown.options.Select((o, i) => i + " " + o.text).ToArray();
                    screen.AppendLine("  " + dropdown.name + ": " + dropdown.options[dropdown.value].text + " [" + string.Join(", ", options) + "]");
                }
            }
            return screen.ToString();
        }

        /// <summary>Hidden under a disabled canvas or a fully faded group.</summary>
        private static bool IsVisible(Transform transform)
        {
            // Walks from the object up to the root. A single disabled Canvas, or a CanvasGroup at
            // alpha 0 or below, anywhere on that path makes this return false; otherwise it
            // returns true.
            for (; transform != null; transform = transform.parent)
            {
                Canvas canvas = transform.GetComponent<Canvas>();
                CanvasGroup group = transform.GetComponent<CanvasGroup>();
                if ((canvas != null && !canvas.enabled) || (group != null && group.alpha <= 0f)) return false;
            }
            return true;
        }
    }
}
