// The host's part of the game: loads the scene, runs the player loop at 60 frames a second of
// game time, and reads the player's input from standard input, one command a line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // Scans the arguments in pairs. The bound `i + 1 < args.Length` makes sure a value
        // follows, so a trailing "--prefs" with no path is ignored. If the option is repeated, the
        // last path wins. The path is set before the scene is loaded.
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--prefs") PlayerPrefs.FilePath = args[i + 1];
        Scene.Load();
        var commands = new Commands(Console.Out);
        string line;
        // HasQuit is tested before each read, so once a "quit" command has run, no further line is
        // read. ReadLine returns null at the end of input, which also ends the loop.
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
            commands.Run(line);
        // Host.Quit is called here only when input ran out without a quit, so this path calls it
        // at most once.
        if (!Application.HasQuit) Host.Quit();
        return 0;
    }
}

/// <summary>The host's commands: time passing, one finger, keys, taps on UI buttons, app focus, and a look at the screen.</summary>
public class Commands
{
    /// <summary>
    /// Receives the replies of the tap and show commands and the "?" lines for bad or unknown
    /// commands.
    /// </summary>
    readonly TextWriter output;
    public Commands(TextWriter output) { this.output = output; }

    /// <summary>
    /// Splits the line on spaces, dropping empty pieces, and ignores blank lines and lines starting
    /// with "#". Bad numbers (FormatException), missing arguments (IndexOutOfRangeException) and
    /// unknown key names (ArgumentException) are reported as "? line (message)", so one bad line
    /// does not stop the loop. Other exceptions are not caught here.
    /// </summary>
    public void Run(string line)
    {
        var a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        try { Execute(a); }
        catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
        {
            output.WriteLine("? " + line + " (" + ex.Message + ")");
        }
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same whatever the machine's locale is.
    /// </summary>
    static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

    void Execute(string[] a)
    {
        // Input commands (touch, drag, release, key, tap, resume) each advance one frame after
        // acting, so the game sees the input. The pause, quit and show commands advance no time.
        switch (a[0])
        {
            case "frames": Host.Frames(int.Parse(a[1])); break;
            case "wait": Host.Wait(F(a[1])); break;
            case "touch":
                // Reads the arguments in pairs, using a[2f+1] and a[2f+2] for finger f. "touch 10
                // 20 30 40" sets fingers 0 and 1. In "touch 10 20 30" the loop stops at the
                // incomplete pair, so only finger 0 is set.
                for (int f = 0; 2 * f + 2 < a.Length; f++) Input.SetFinger(f, new Vector2(F(a[2 * f + 1]), F(a[2 * f + 2])));
                Host.Frames(1);
                break;
            case "drag": Input.SetFinger(0, new Vector2(F(a[1]), F(a[2]))); Host.Frames(1); break;
            case "release": Input.ReleaseAll(); Host.Frames(1); break;
            // The key name is matched case-insensitively, so "space" and "Space" both parse. An
            // unknown name throws ArgumentException, which Run reports.
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); Host.Frames(1); break;
            // The tap's result line is written before the frame advances.
            case "tap": output.WriteLine(Tap(a[1])); Host.Frames(1); break;
            case "pause": Host.Pause(); break;
            case "resume": Host.Resume(); Host.Frames(1); break;
            case "quit": Host.Quit(); break;
            case "show": output.Write(Show()); break;
            default: output.WriteLine("? unknown command: " + a[0]); break;
        }
    }

    /// <summary>Taps the UI button whose GameObject has this name; refused when missing, inactive or not interactable.</summary>
    public static string Tap(string name)
    {
        // Passing true to FindObjectsOfType includes inactive objects. That is how a hidden button
        // is told apart from a missing one in the two replies below.
        var all = UnityEngine.Object.FindObjectsOfType<Button>(true).Where(b => b.name == name).ToArray();
        if (all.Length == 0) return "tap " + name + ": no such button";
        // When several buttons share the name, the first one that is active and enabled is used.
        var button = all.FirstOrDefault(b => b.isActiveAndEnabled);
        if (button == null) return "tap " + name + ": the button is not showing";
        if (!button.IsInteractable()) return "tap " + name + ": the button is not interactable";
        UnityEngine.EventSystems.EventSystem.Tap(button.gameObject);
        return "tap " + name + ": ok";
    }

    /// <summary>What the screen shows: state, panels, texts, popups, currencies, the player, sound, the camera and the fish in view.</summary>
    public static string Show()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("state: " + GameController.currentState);
        if (PanelManager.Instance != null)
            sb.AppendLine("panels: " + string.Join(", ", Enum.GetValues(typeof(PanelID)).Cast<PanelID>().Where(p => PanelManager.Instance.IsScreenEnabled(p))));
        var popups = UnityEngine.Object.FindObjectsOfType<PopupWindowContainer>().Select(c => c.name).ToArray();
        if (popups.Length > 0) sb.AppendLine("popup: " + string.Join(", ", popups));
        sb.AppendLine("currencies: " + string.Join(", ", Enum.GetValues(typeof(Inventory.CurrencyTypes)).Cast<Inventory.CurrencyTypes>().Select(c => c + " " + Inventory.Currencies.Get(c))));
        if (Player.instance != null && Player.instance.isActiveAndEnabled)
        {
            var p = Player.instance.transform.position;
            sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "player: level {0}, position ({1:F2}, {2:F2})", Player.instance.Level, p.x, p.y));
        }
        sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "audio: {0}; Music volume {1}", string.Join(", ", AudioController.PlayingAudioIDs), AudioController.GetCategoryVolume("Music")));
        var cam = Camera.main;
        sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "camera: size {0:F2}", cam.orthographicSize));
        // Viewport coordinates between 0 and 1 on both axes mean the fish is inside the main
        // camera's view. A fish at viewport (1.2, 0.5) is off the right edge and is left out.
        var fish = UnityEngine.Object.FindObjectsOfType<Enemy>().Select(e => (e, v: cam.WorldToViewportPoint(e.transform.position))).Where(f => f.v.x >= 0 && f.v.x <= 1 && f.v.y >= 0 && f.v.y <= 1);
        sb.AppendLine("fish: " + string.Join("; ", fish.Select(f => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} level {1} ({2:F2}, {3:F2})", f.e.name, f.e.LevelRequirement, f.e.transform.position.x, f.e.transform.position.y))));
        // Blank labels are skipped, and newlines become spaces so each entry stays on a single
        // line of output.
        if (GUI.labels.Count > 0) sb.AppendLine("overlay: " + string.Join(" | ", GUI.labels.Where(l => !string.IsNullOrWhiteSpace(l)).Select(l => l.Replace("\n", " "))));
        var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.name + "=\"" + t.text.Replace("\n", " ") + "\"");
        sb.AppendLine("texts: " + string.Join("; ", texts));
        // Unlike Tap, this search omits the include-inactive flag, so only active buttons that are
        // also interactable are listed.
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.IsInteractable()).Select(b => b.name);
        sb.AppendLine("buttons: " + string.Join(", ", buttons));
        return sb.ToString();
    }
}
