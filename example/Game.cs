using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the first scene, then runs frames from typed commands.
/// </summary>
public class Game
{
    public const string Help = "commands: click <button> | press <key> | hold <key>[+<key>] <frames> | mouse <dx> <dy> | wait <frames> | show | quit";

    public Game(bool developerTools = false, int? seed = null, TextWriter output = null)
    {
        // Random is seeded before any scene is built, so whatever the scene builders and their
        // scripts draw from it follows from the seed.
        EngineHost.Reset();
        EngineHost.Output = output;
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        GameScenes.Register(developerTools);
        EngineHost.LoadFirstScene("MainMenu_UI_Scene");
        EngineHost.Frames(5);
    }

    public bool HasQuit => EngineHost.QuitRequested;

    /// <summary>Runs one command and returns what it has to say.</summary>
    public string Do(string command)
    {
        // Repeated spaces give no empty words. Blank input returns "" without running a frame.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        try
        {
            // The word-count guards send a command with the wrong number of words to the
            // unknown-command reply. A number that does not parse throws FormatException and ends
            // there too.
            switch (words[0].ToLowerInvariant())
            {
                case "click" when words.Length == 2: return Click(words[1]);
                case "press" when words.Length == 2: return Hold(words[1], 1);
                case "hold" when words.Length == 3: return Hold(words[1], int.Parse(words[2]));
                case "mouse" when words.Length == 3:
                    // Invariant culture, so "0.5" parses the same whatever the machine's locale.
                    Input.MoveMouse(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    EngineHost.Frame();
                    return "";
                case "wait" when words.Length == 2: EngineHost.Frames(int.Parse(words[1])); return "";
                case "show" when words.Length == 1: return Show();
            }
        }
        catch (FormatException) { }
        return $"Unknown command: {command}\n{Help}";
    }

    // Keys joined with '+' are held together, such as W+LeftShift.
    string Hold(string keyNames, int frames)
    {
        var keys = new System.Collections.Generic.List<KeyCode>();
        foreach (string name in keyNames.Split('+'))
        {
            // TryParse also accepts a bare number such as "9999", and IsDefined turns that away.
            // Every name is checked before any key goes down, so one unknown name presses nothing.
            if (!Enum.TryParse(name, out KeyCode key) || !Enum.IsDefined(key)) return $"Unknown key: {name}";
            keys.Add(key);
        }
        keys.ForEach(key => Input.SetKey(key, true));
        EngineHost.Frames(frames);
        // Keys are released only after the frames have run, and one more frame lets scripts see
        // the release. For example, "hold W 10" runs 11 frames.
        keys.ForEach(key => Input.SetKey(key, false));
        EngineHost.Frame();
        return "";
    }

    // A button can be clicked while it is shown: active, and on an enabled canvas.
    string Click(string name)
    {
        // A button with no canvas above it gives null here, and null != false, so it still counts
        // as shown. The first match in object order wins.
        Button button = EngineHost.Objects.Where(go => go.name == name && go.activeInHierarchy)
            .Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null && CanvasOf(b.transform)?.enabled != false);
        if (button == null) return $"No button '{name}' on screen.";
        EngineHost.RunOnEngineThread(button.onClick.Invoke);
        EngineHost.Frame();
        return "";
    }

    static Canvas CanvasOf(Transform t)
    {
        // The walk starts at the object itself, so the nearest canvas counts, not the outermost.
        for (; t != null; t = t.parent)
            if (t.GetComponent<Canvas>() is Canvas canvas) return canvas;
        return null;
    }

    /// <summary>The screen as text.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt)
            .Select(s => s == SceneManager.GetActiveScene() ? s.name + " (active)" : s.name);
        screen.AppendLine("scenes: " + string.Join(", ", scenes));
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
            screen.AppendLine($"player: at {player.transform.position}, facing {Math.Round(player.transform.rotation.eulerAngles.y)}");
        string outlined = string.Join(", ", EngineHost.Objects.Where(go => go.activeInHierarchy && go.GetComponent<Outline>() is Outline o && o.enabled).Select(go => go.name));
        screen.AppendLine("highlighted: " + (outlined.Length > 0 ? outlined : "nothing"));
        screen.AppendLine($"time scale: {Time.timeScale.ToString(CultureInfo.InvariantCulture)}, cursor: {Cursor.lockState}");
        if (RenderSettings.skybox != null)
            screen.AppendLine($"sky: fog {(RenderSettings.fog ? "on" : "off")}, fog end {Math.Round(RenderSettings.fogEndDistance, 1).ToString(CultureInfo.InvariantCulture)}, skybox turned {Math.Round(RenderSettings.skybox.GetFloat("_Rotation"), 1).ToString(CultureInfo.InvariantCulture)}");
        foreach (GameObject go in EngineHost.Objects)
        {
            // Each enabled canvas on an active object gets its own heading.
            if (!go.activeInHierarchy || !(go.GetComponent<Canvas>() is Canvas canvas) || !canvas.enabled) continue;
            screen.AppendLine($"canvas {go.name}");
            ShowChildren(go.transform, screen);
        }
        return screen.ToString().TrimEnd();
    }

    static void ShowChildren(Transform parent, StringBuilder screen)
    {
        foreach (Transform child in parent)
        {
            GameObject go = child.gameObject;
            // A nested canvas is skipped with its whole subtree, since it is listed under its own
            // heading when it is enabled.
            if (!go.activeInHierarchy || go.GetComponent<Canvas>() != null) continue;
            if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text && text.enabled)
                screen.AppendLine($"  text {go.name}: \"{text.text.TrimEnd('\n').Replace("\n", " / ")}\"");
            if (go.GetComponent<Slider>() is Slider slider)
                screen.AppendLine($"  slider {go.name}: {Math.Round(slider.value, 1).ToString(CultureInfo.InvariantCulture)}");
            if (go.GetComponent<Image>() is Image image)
                screen.AppendLine($"  image {go.name}: {(image.sprite != null ? image.sprite.name : "none")}");
            ShowChildren(child, screen);
        }
    }
}
