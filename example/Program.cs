/*
 * Drives the game from standard input. Main loads Loader, runs one frame, prints the screen, then
 * reads one command a line until input ends. Run hands each command to Wait, Tap, Drag, a key
 * press or Click. Each of these ends by running frames through PlayerLoop.RunFrame. Touches and
 * keys reach the scripts through the static Input lists, which are filled just before a frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: starts the game at scene Loader, turns each command into touches, keys or a
/// button press, runs the frames and prints what the screen shows.
/// </summary>
public static class Program
{
    const string Usage = "usage: wait S | tap X Y | drag X1 Y1 X2 Y2 | key space | click M  (screen pixels, 1920 x 1080, origin bottom left)";

    public static void Main()
    {
        // Invariant culture makes float.TryParse read "1.5", and Screen print dots as decimal
        // separators, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene("Loader");
        PlayerLoop.RunFrame();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.WriteLine(Run(line) ? Screen() : Usage);
    }

    /// <summary>Carries out one command; false when the line can't be read.</summary>
    public static bool Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A word that is not a number becomes NaN rather than being dropped, so the count stays
        // right and Numbers can reject it: "tap 10 x" gives [10, NaN] and fails Numbers(2).
        var numbers = words.Skip(1).Select(w => float.TryParse(w, out float n) ? n : float.NaN).ToArray();
        bool Numbers(int count) => numbers.Length == count && !numbers.Any(float.IsNaN);
        switch (words.FirstOrDefault())
        {
            case "wait" when Numbers(1):
                Wait(numbers[0]);
                return true;
            case "tap" when Numbers(2):
                Tap(numbers[0], numbers[1]);
                return true;
            case "drag" when Numbers(4):
                Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
                return true;
            case "key" when words.Length == 2:
                Input.keys.Add(words[1]);
                PlayerLoop.RunFrame();
                return true;
            case "click" when words.Length == 2:
                return Click(words[1]);
            default:
                return false;
        }
    }

    public static void Wait(float seconds)
    {
        // Sixty frames a second, rounded: wait 1.5 runs 90 frames, while wait 0.001 and any
        // negative wait run none.
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
            PlayerLoop.RunFrame();
    }

    /// <summary>A touch that begins on one frame and ends on the next.</summary>
    public static void Tap(float x, float y)
    {
        Touch(TouchPhase.Began, x, y);
        Touch(TouchPhase.Ended, x, y);
    }

    /// <summary>A touch that begins at x1, y1, moves to x2, y2 over 10 frames, then ends.</summary>
    public static void Drag(float x1, float y1, float x2, float y2)
    {
        Touch(TouchPhase.Began, x1, y1);
        // Frame 10 lands on x2, y2, so the touch is already there before Ended: drag 0 0 100 0
        // moves through x 10, 20 … 100, twelve frames in all.
        for (int frame = 1; frame <= 10; frame++)
            Touch(TouchPhase.Moved, x1 + (x2 - x1) * frame / 10, y1 + (y2 - y1) * frame / 10);
        Touch(TouchPhase.Ended, x2, y2);
    }

    static void Touch(TouchPhase phase, float x, float y)
    {
        Input.touches.Add(new Touch { phase = phase, position = new Vector2(x, y) });
        PlayerLoop.RunFrame();
    }

    /// <summary>A button press: calls EngineScript's public method, then runs one frame.</summary>
    public static bool Click(string method)
    {
        // Null in Loader and Demo, which build no EngineScript, and whenever the Engine object is
        // inactive; the command then fails.
        var engine = Object.FindObjectsOfType<EngineScript>().FirstOrDefault();
        // Only parameterless public instance methods declared by EngineScript itself match.
        // Inherited ones such as StartCoroutine, and methods taking arguments, give null.
        var handler = typeof(EngineScript).GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
        if (engine == null || handler == null)
            return false;
        handler.Invoke(engine, null);
        PlayerLoop.RunFrame();
        return true;
    }

    public static string Screen()
    {
        var lines = new List<string> { $"scene {SceneManager.GetActiveScene().name}, time {Time.time:0.00}" };
        var player = GameObject.Find("female");
        if (player != null)
            lines.Add("player " + Position(player.transform));
        if (Camera.main != null)
            lines.Add("camera " + Position(Camera.main.transform));
        // Labels carry the parent's name because several texts share a name, as in "BtnPlay/Text:
        // Play". Trailing newlines are cut and inner ones become " | ", so each text stays on one
        // line.
        foreach (var text in Object.FindObjectsOfType<TextMeshProUGUI>())
        {
            var parent = text.transform.parent;
            var label = parent is null ? text.gameObject.name : parent.gameObject.name + "/" + text.gameObject.name;
            lines.Add($"{label}: {text.text.TrimEnd('\n').Replace("\n", " | ")}");
        }
        // In these scenes only Scenes.Button adds a RectTransform, so this lists the buttons
        // currently active.
        lines.Add("buttons: " + string.Join(" ", Object.FindObjectsOfType<RectTransform>().Select(b => b.gameObject.name)));
        lines.Add("sounds: " + string.Join(" ", Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.gameObject.name)));
        var smoke = GameObject.Find("Smoke");
        if (smoke != null)
            lines.Add("smoke: #" + ColorUtility.ToHtmlStringRGB(smoke.GetComponent<Renderer>().material.GetColor("_Color")));
        // Only active colliders tagged C are listed, so the inactive platform template in Game is
        // left out.
        lines.Add("platforms: " + string.Join(" ", Object.FindObjectsOfType<Collider2D>().Where(c => c.tag == "C").Select(c => Position(c.transform))));
        // Saws inside inactive SawGroup templates are not counted, since FindObjectsOfType skips
        // objects whose parent is inactive.
        lines.Add("saws: " + Object.FindObjectsOfType<SawScript>().Length);
        return string.Join(Environment.NewLine, lines);
    }

    static string Position(Transform transform) => $"({transform.position.x:0.00}, {transform.position.y:0.00})";
}
