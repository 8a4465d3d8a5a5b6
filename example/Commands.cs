using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the Unity player's part. It loads the main menu, runs the frames in real time
/// and moves one finger as typed commands say, printing the screen after each command.
/// </summary>
public static class Commands
{
    const int DragFrames = 10;
    const float LineHeight = 0.3f;

    public static void Main(string[] args)
    {
        string prefs = "game.prefs";
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--prefs") prefs = args[i + 1];
        EngineHost.UsePrefs(prefs);
        Scenes.Register();
        EngineHost.LoadScene(Scenes.MainMenu);
        EngineHost.Wait(0.3f);
        Screen();

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!lines.IsCompleted)
        {
            if (lines.TryTake(out string line))
            {
                if (!Execute(line)) break;
            }
            else EngineHost.Frame();
        }
        PlayerPrefs.Save();
        Environment.Exit(0);
    }

    /// <summary>Carries out one command and prints the screen; false for quit.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        EngineHost.Write("> " + line.Trim());
        switch (words[0])
        {
            case "tap" when words.Length == 2:
                Tap(words[1]);
                break;
            case "drag" when words.Length == 4 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                                               && float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy):
                Drag(words[1], dx, dy);
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                EngineHost.Wait(seconds);
                break;
            case "pause":
                EngineHost.Pause(true);
                break;
            case "resume":
                EngineHost.Pause(false);
                break;
            case "screen":
                break;
            case "quit":
                return false;
            default:
                EngineHost.Write("Commands: tap NAME | tap PARENT/NAME | drag NAME DX DY | wait SECONDS | pause | resume | screen | quit");
                return true;
        }
        Screen();
        return true;
    }

    /// <summary>A finger pressed and released on the object; refused when it is not on screen.</summary>
    public static bool Tap(string target) => Drag(target, 0, 0);

    /// <summary>The finger pressed on the object, moved by (dx, dy) world units over a few frames
    /// and released; refused when the object is not on screen.</summary>
    public static bool Drag(string target, float dx, float dy)
    {
        Collider2D collider = Tappable().FirstOrDefault(c => Matches(c, target));
        if (collider == null)
        {
            EngineHost.Write("No " + target + " on screen.");
            return false;
        }
        Vector2 start = Centre(collider), move = new Vector2(dx, dy);
        EngineHost.SetFinger(start, TouchPhase.Began);
        EngineHost.Frame();
        int frames = move == Vector2.zero ? 1 : DragFrames;
        for (int i = 1; i < frames; i++)
        {
            EngineHost.SetFinger(start + move * i / frames, TouchPhase.Moved);
            EngineHost.Frame();
        }
        EngineHost.SetFinger(start + move, TouchPhase.Ended);
        EngineHost.Frame();
        EngineHost.LiftFinger();
        EngineHost.Wait(0.1f);
        return true;
    }

    static bool Matches(Collider2D c, string target)
    {
        int slash = target.IndexOf('/');
        if (slash < 0) return c.name == target;
        return c.name == target.Substring(slash + 1) && c.transform.parent != null && c.transform.parent.name == target.Substring(0, slash);
    }

    static Vector2 Centre(Collider2D c) => (Vector2)c.transform.position + Vector2.Scale(c.offset, c.transform.lossyScale);

    static bool OnScreen(Vector3 p)
    {
        Vector2 half = Camera.main.halfView;
        return Math.Abs(p.x) <= half.x && Math.Abs(p.y) <= half.y;
    }

    /// <summary>Enabled colliders whose centre is on screen and not covered by another.</summary>
    static Collider2D[] Tappable()
    {
        return EngineHost.Live.SelectMany(o => o.GetComponents<Collider2D>())
            .Where(c => c.enabled && OnScreen(Centre(c)) && Physics2D.OverlapPoint(Centre(c)) == c)
            .ToArray();
    }

    static string Shown(GameObject o)
    {
        TextMesh mesh = o.GetComponent<TextMesh>();
        MeshRenderer renderer = o.GetComponent<MeshRenderer>();
        UnityEngine.UI.Text text = o.GetComponent<UnityEngine.UI.Text>();
        return mesh != null && (renderer == null || renderer.enabled) ? mesh.text : text != null && text.enabled ? text.text : null;
    }

    /// <summary>The object's name, led by its parent's where another on screen has the same.</summary>
    static string Name(Transform t, System.Collections.Generic.IEnumerable<Transform> shown)
    {
        return shown.Count(s => s.name == t.name) > 1 && t.parent != null ? t.parent.name + "/" + t.name : t.name;
    }

    /// <summary>Prints and returns what is on screen: texts, what can be tapped and, during a
    /// match, where the ball and each piece stand.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder("== " + EngineHost.ActiveScene + " ==\n");
        var texts = EngineHost.Live.Select(o => (o.transform, text: Shown(o))).Where(t => !string.IsNullOrEmpty(t.text)).ToArray();
        foreach (var (transform, text) in texts)
        {
            // Lines stand LineHeight apart below the text's position; those in view are shown.
            string[] lines = text.Split('\n');
            string visible = string.Join(" | ", lines.Where((line, i) => OnScreen(transform.position - new Vector3(0, i * LineHeight))).Select(l => l.Replace("\t", " ").Trim()));
            if (lines.Any(l => l.Trim() != "") && visible.Replace("|", "").Trim() != "")
                screen.Append("  " + Name(transform, texts.Select(t => t.transform)) + ": " + visible + "\n");
        }
        Collider2D[] tappable = Tappable();
        screen.Append("  tap: " + string.Join(", ", tappable.Select(c => Name(c.transform, tappable.Select(d => d.transform)))) + "\n");
        // Where the ball and the pieces stand, in a match and in the formation editor.
        GameObject[] pieces = EngineHost.Live.Where(o => o.tag == "Ball" || System.Text.RegularExpressions.Regex.IsMatch(o.name, "^(Red|Blue)[1-5]$")).ToArray();
        if (pieces.Length > 0)
            screen.Append("  field: " + string.Join(", ", pieces.Select(p => p.name + " " + (Vector2)p.transform.position)) + "\n");
        string result = screen.ToString().TrimEnd('\n');
        EngineHost.Write(result);
        return result;
    }
}
