/*
 * Builds each scene from GameObjects through small helpers. Object makes a named object at a local
 * position under an optional parent; Box, Platform, Spikes, Button and Text add a collider, tag,
 * layer or text on top. Game creates the objects first, then stores them in EngineScript and
 * PlayFabScript fields. Templates are left inactive, so Find and FindObjectsOfType skip them until
 * they are copied.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the game's scenes in code, as the engine would load them from scene files: plain objects
/// stand for the art; names, tags, layers, boxes, prefabs and the fields the inspector sets are the
/// ones the scripts rely on. Positions are in world units.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.builders["Loader"] = Loader;
        SceneManager.builders["Demo"] = Demo;
        SceneManager.builders["Game"] = Game;
    }

    public static void Loader()
    {
        new GameObject("Loader").AddComponent<LoadScript>();
        MainCamera();
    }

    public static void Demo()
    {
        MainCamera();
        new GameObject("Engine");
        Player<PlayerScriptDemo>().GetComponent<Animator>().enabled = false;
        var hand = Object("hand", -10.28f, 6);
        hand.AddComponent<Animator>();
        hand.AddComponent<DemoC>();
        // Makes a parent "Text" at the origin with a child "Text" holding the text, which Screen
        // shows as Text/Text.
        Text("Text", Object("Text", 0, 0), "");
        Platform(-2, 2);
    }

    public static void Game()
    {
        var camera = MainCamera();
        // A child of the camera, so it stays 15 units to the camera's left as the camera moves.
        var destroyer = Object("Destroyer", -15, 0, camera.transform);
        destroyer.AddComponent<DestroyerScript>();
        Box(destroyer, 1, 8).isTrigger = true;
        Player<PlayerScript>();
        var engineObject = Object("Engine", 0, 0);
        var engine = engineObject.AddComponent<EngineScript>();
        var playFab = engineObject.AddComponent<PlayFabScript>();
        // Two objects are named ScoreText; GameObject.Find returns this top-level one, since it
        // was made first.
        Text("ScoreText", null, "Score: 0");
        Object("Smoke", 0, 0).AddComponent<Renderer>();
        foreach (var name in new[] { "AudioBackgroundMusic", "AudioBtnClick", "AudioLevelUp", "AudioGameOver" })
            Object(name, 0, 0).AddComponent<AudioSource>();
        engine.TouchToStart = Text("TouchToStart", null, "Touch to start").gameObject;
        engine.BtnPlay = Button("BtnPlay", "Play");
        engine.BtnGameOver = Button("BtnGameOver", "Game Over");
        engine.BtnDemo = Button("BtnDemo", "Demo");
        engine.BtnHighScore = Button("BtnHighScore", "High Score");
        engine.BtnHighScoresList = Button("BtnHighScoresList", "Close");
        // Children of the close button, so they are active only while it is.
        playFab.PositionText = Text("PositionText", engine.BtnHighScoresList, "").gameObject;
        playFab.ScoreText = Text("ScoreText", engine.BtnHighScoresList, "").gameObject;
        // Each spike strip is 27.9 wide. b1 and b3 span x -28.95 to -1.05, and b2 and b4 span
        // -1.05 to 26.85, so the strips meet end to end along the bottom (y 0.1) and top (y 10.5).
        engine.b1 = Spikes("b1", -15, 0.1f);
        engine.b2 = Spikes("b2", 12.9f, 0.1f);
        engine.b3 = Spikes("b3", -15, 10.5f);
        engine.b4 = Spikes("b4", 12.9f, 10.5f);
        // Templates the saws copy, far below the play band.
        for (int i = 1; i <= 10; i++)
        {
            var saw = Object("s" + i, 0, -50);
            saw.tag = "Blade";
            Box(saw, 1, 1);
        }
        Object("Particle0", 0, -50);
        Object("Particle1", 0, -50);
        engine.C = Platform(0, 0);
        engine.C.AddComponent<CScript>();
        // Inactive, so this template is absent from Find, FindObjectsOfType and the screen's
        // platform list; Instantiate activates each copy.
        engine.C.SetActive(false);
        engine.SawGroups = Enumerable.Range(0, 46).Select(SawGroup).ToArray();
    }

    /// <summary>A prefab of 10 units with one saw, 1.5, 4.5 or 8.5 up by index.</summary>
    static GameObject SawGroup(int index)
    {
        var group = Object("SawGroup" + index, 0, 0);
        group.AddComponent<OScript>().End = 10;
        // The saw sits at x 5, the middle of its 10-unit group. index % 3 cycles its height: group
        // 0 gets 1.5, 1 gets 4.5, 2 gets 8.5, and 3 gets 1.5 again.
        Object("Saw", 5, new[] { 1.5f, 4.5f, 8.5f }[index % 3], group.transform).AddComponent<SawScript>();
        group.SetActive(false);
        return group;
    }

    static Camera MainCamera()
    {
        var camera = Object("Main Camera", -5.28f, 5.3f).AddComponent<Camera>();
        // This compiles only because localPosition is a field; changing z on a property's returned
        // Vector3 would be a compile error.
        camera.transform.localPosition.z = -10;
        return camera;
    }

    static GameObject Player<T>() where T : MonoBehaviour, new()
    {
        var player = Object("female", -10.28f, 4.15f);
        player.AddComponent<T>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        Box(player, 0.8f, 1.6f);
        return player;
    }

    static GameObject Platform(float x, float y)
    {
        var platform = Object("C", x, y);
        platform.tag = "C";
        // Layer 8, bit 256 of a Physics2D.Linecast layer mask, picks out platforms; the tag C is
        // what Screen filters on.
        platform.layer = 8;
        Box(platform, 4, 0.4f);
        return platform;
    }

    static GameObject Spikes(string name, float x, float y)
    {
        var spikes = Object(name, x, y);
        spikes.tag = "Finish";
        Box(spikes, 27.9f, 0.5f);
        return spikes;
    }

    /// <summary>An inactive UI button with a text child.</summary>
    static GameObject Button(string name, string text)
    {
        var button = new GameObject(name);
        // The RectTransform must come before the text child. AddComponent replaces the object's
        // Transform, and a child attached to the old one would not be listed under the new one.
        button.AddComponent<RectTransform>();
        Text("Text", button, text);
        button.SetActive(false);
        return button;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text)
    {
        var label = new GameObject(name).AddComponent<TextMeshProUGUI>();
        label.transform.parent = parent?.transform;
        label.text = text;
        return label;
    }

    static Collider2D Box(GameObject gameObject, float width, float height)
    {
        var box = gameObject.AddComponent<Collider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    static GameObject Object(string name, float x, float y, Transform parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }
}
