// The host: does the Unity engine's part for the game. It starts devices (Worlds) at build index 0,
// runs their frames, takes typed commands (clicks, typing, sliders, waiting, switching device) and
// prints the current device's screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Seconds of game time each frame advances; Wait turns seconds into a count of frames of this
    /// length, so wait 2 runs 20 frames.
    /// </summary>
    public const float FrameTime = 0.1f;
    /// <summary>
    /// One World per client number chosen with the client command, created on first use and kept
    /// for the rest of the run; each has its own PlayerPrefs file, but they all share the one
    /// cloud.
    /// </summary>
    public readonly Dictionary<int, World> devices = new Dictionary<int, World>();
    public int current;
    readonly string folder;
    /// <summary>
    /// Shared by every device this host makes, so a room created on one device can be joined from
    /// another.
    /// </summary>
    readonly PhotonCloud cloud = new PhotonCloud();

    public Host(string folder)
    {
        this.folder = folder;
        // Must run before the first SwitchTo, which loads scene 0 from the build list that
        // Register fills.
        Scenes.Register();
        SwitchTo(1);
    }

    /// <summary>
    /// current is set only by SwitchTo, after the World is stored under that key, so this lookup
    /// always finds one.
    /// </summary>
    public World Device { get { return devices[current]; } }

    public static void Main()
    {
        var host = new Host(Directory.GetCurrentDirectory());
        Console.WriteLine(host.Screen());
        string line;
        // Reads commands until input ends or quit. Blank lines and lines starting with # are
        // skipped, and each command is echoed with > before the screen it produces.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit") break;
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Console.WriteLine(host.Run(line));
        }
    }

    void SwitchTo(int n)
    {
        if (!devices.ContainsKey(n))
        {
            // A new device keeps its prefs in the host folder under a numbered name, for example
            // PlayerPrefs-2.txt for client 2, so each device's saved data stays apart.
            var world = new World(Path.Combine(folder, "PlayerPrefs-" + n + ".txt"), cloud);
            devices[n] = world;
            world.LoadScene(0);
            world.Tick(FrameTime);
            // The first frame may load a further scene; when scenesLoaded is above 1, one more
            // frame gives that scene its first frame before anything is printed, the same rule Run
            // applies after each command.
            if (world.scenesLoaded > 1) world.Tick(FrameTime);
        }
        // Switching to a device that already exists runs no frame here; Run then advances every
        // device by one frame.
        current = n;
    }

    // Runs one frame on every device.
    public void Frame()
    {
        // Hidden devices advance too, so the other devices keep running while only the current one
        // is printed.
        foreach (World world in devices.Values.ToArray()) world.Tick(FrameTime);
    }

    public void Wait(float seconds)
    {
        // The count is seconds / FrameTime rounded to the nearest whole number: wait 0.04 runs no
        // frame, and wait 1 runs 10.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
    }

    // Carries out one command and returns what the player sees next (or what was wrong with it).
    public string Run(string line)
    {
        // Words are split on single spaces, so an object name must be typed with exactly one space
        // between its words; rest is everything after the verb.
        string[] words = line.Trim().Split(' ');
        string verb = words[0];
        string rest = string.Join(" ", words.Skip(1));
        switch (verb)
        {
            case "click":
                // Only a visible, enabled and interactable button counts, so a greyed-out button
                // gives the same message as a missing one.
                Button button = Find<Button>(rest, b => b.enabled && b.interactable);
                if (button == null) return "No button '" + rest + "' to click here.";
                Device.Enter(() => button.onClick.Invoke());
                break;
            case "type":
            case "slide":
                // Both commands need a name and at least one word after it.
                if (words.Length < 3) return "Say: " + verb + " NAME " + (verb == "type" ? "TEXT" : "VALUE");
                string error = verb == "type" ? Type(words) : Slide(words);
                if (error != null) return error;
                break;
            case "wait":
                // Seconds are read with the invariant culture, so 1.5 works whatever the locale;
                // negative or unreadable values are refused.
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                    return "Say: wait SECONDS";
                // Returns at once: Wait has already run its frames, so the extra frame below is
                // skipped.
                Wait(seconds);
                return Screen();
            case "client":
                // A number below 1 is refused; any new number starts a fresh device at scene 0.
                if (words.Length != 2 || !int.TryParse(words[1], out int n) || n < 1) return "Say: client N (1 or more)";
                SwitchTo(n);
                break;
            default:
                return "Unknown command '" + verb + "': use click, type, slide, wait, client or quit.";
        }
        // Every other accepted command is followed by one frame on all devices before the screen
        // is drawn.
        int loads = Device.scenesLoaded;
        Frame();
        if (Device.scenesLoaded != loads) Frame(); // a new scene is seen after its first frame, as in Unity
        return Screen();
    }

    string Type(string[] words)
    {
        // The field's name may have spaces: the longest name that is an input field here wins.
        for (int cut = words.Length - 1; cut >= 2; cut--)
        {
            // Tries each split from the longest name down. For type Username Ann Lee, cut 3 tries
            // the name Username Ann with the text Lee, then cut 2 tries Username with the text Ann
            // Lee. The text always keeps at least the last word.
            InputField field = Find<InputField>(string.Join(" ", words.Skip(1).Take(cut - 1)), f => f.enabled);
            if (field == null) continue;
            field.text = string.Join(" ", words.Skip(cut));
            return null;
        }
        // No split matched, so the message names only the first word after the verb.
        return "No input field '" + words[1] + "' here.";
    }

    string Slide(string[] words)
    {
        // The last word is the value, and all the words between the verb and the value form the
        // name: slide Bet Slider 500 looks for Bet Slider and sets it to 500.
        string name = string.Join(" ", words.Skip(1).Take(words.Length - 2));
        Slider slider = Find<Slider>(name, s => s.enabled);
        if (slider == null) return "No slider '" + name + "' here.";
        // The name is checked before the value, so a missing slider is reported even when the
        // value is also bad.
        if (!float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return "Say: slide NAME VALUE";
        slider.value = value;
        return null;
    }

    T Find<T>(string name, Func<T, bool> usable) where T : Component
    {
        // Takes the objects in the World's AllObjects order with exactly this name that are
        // visible and whose component of type T passes usable; if several qualify, the first in
        // that order wins.
        return Device.AllObjects().Where(go => go.name == name && Visible(go))
            .Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null && usable(c));
    }

    static bool Visible(GameObject go)
    {
        // An object counts as visible only if it is active in the hierarchy and neither it nor any
        // ancestor has a disabled Canvas. Controls under a disabled Canvas, such as the login
        // form, therefore cannot be clicked or typed into.
        if (!go.activeInHierarchy) return false;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.gameObject.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return false;
        }
        return true;
    }

    // The current device's screen: the scene, then each visible object with what it shows.
    public string Screen()
    {
        World world = Device;
        // The first line names the scene and the device, for example === Lobby (device 1) ===.
        var lines = new List<string> { "=== " + world.sceneName + " (device " + current + ") ===" };
        foreach (GameObject root in world.roots.ToArray())
            Draw(root, 0, lines);
        lines.AddRange(world.guiLines);
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Returns whether anything was written for go or for any object below it.
    /// </summary>
    bool Draw(GameObject go, int depth, List<string> lines)
    {
        if (!Visible(go)) return false;
        // Children are drawn first, and the object's own line is then inserted at the position
        // saved here, so a parent appears above its children even though it is decided after them.
        int at = lines.Count;
        bool shown = false;
        for (int i = 0; i < go.transform.childCount; i++)
            shown |= Draw(go.transform.GetChild(i).gameObject, depth + 1, lines);
        string parts = Shows(go);
        // An object that shows nothing is dropped unless a descendant was shown, so an empty
        // holder such as a bare Canvas appears only as a heading over children that are shown.
        if (parts == "" && !shown) return false;
        // Indentation is two spaces per level, so an object three levels down starts with six
        // spaces.
        lines.Insert(at, new string(' ', 2 * depth) + go.name + parts);
        return true;
    }

    string Shows(GameObject go)
    {
        var parts = new List<string>();
        Text text = go.GetComponent<Text>();
        // Line breaks in the text become / so that each object stays on one line.
        if (text != null && text.enabled && text.text != "") parts.Add("\"" + text.text.Replace("\n", " / ") + "\"");
        Image image = go.GetComponent<Image>();
        if (image != null && image.enabled && image.sprite != null) parts.Add("<" + image.sprite.name + ">");
        // Fill is shown only below 1; for example, an image filled to a quarter prints fill 0.25.
        if (image != null && image.enabled && image.fillAmount < 1) parts.Add("fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        Button button = go.GetComponent<Button>();
        if (button != null && button.enabled) parts.Add(button.interactable ? "[button]" : "[button, off]");
        InputField input = go.GetComponent<InputField>();
        if (input != null && input.enabled) parts.Add("[input: \"" + input.text + "\"]");
        Slider slider = go.GetComponent<Slider>();
        if (slider != null && slider.enabled) parts.Add("[slider " + slider.value + " (" + slider.minValue + ".." + slider.maxValue + ")]");
        AudioSource audio = go.GetComponent<AudioSource>();
        if (audio != null && audio.playing != null) parts.Add("(plays " + audio.playing.name + ")");
        if (go.GetComponent<Player>() != null || go.GetComponent<PlayerAI>() != null)
        {
            // A player's seat is the Seat at the same x position. The table scenes place seat i at
            // x = 100·i, so a player at x 300 shows at Seat 3.
            Seat seat = Device.AllObjects().Select(o => o.GetComponent<Seat>())
                .FirstOrDefault(s => s != null && s.transform.position.x == go.transform.position.x);
            if (seat != null) parts.Add("at " + seat.name);
        }
        float angle = go.transform.eulerAngles.z;
        // Any rotation about z is printed in whole degrees, so 44.6 prints as turned 45°.
        if (angle != 0) parts.Add("turned " + Math.Round(angle) + "°");
        return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
    }
}
