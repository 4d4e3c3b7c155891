using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: loads the main scene and runs frames of 1/60 s on typed commands, one a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (!string.IsNullOrEmpty(data)) Application.persistentDataPath = data;
        Scene.Load();
        Commands.Frames(1);
        Console.WriteLine("Ready. Commands: frames N, tap [X Y], hold N [X Y], key NAME, click NAME, slide NAME V, show, background, resume, quit");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            if (output.Length > 0) Console.Write(output);
        }
        if (!Engine.QuitRequested) Engine.Quit();
        return 0;
    }
}

/// <summary>What a player does: frames pass, a finger touches the screen, a key or a button is pressed.</summary>
public static class Commands
{
    public const float FrameTime = 1f / 60f;

    public static string Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return string.Empty;
        switch (words[0])
        {
            case "frames": Frames(Number(words, 1, 1)); return string.Empty;
            case "tap": Touch(1, Position(words, 1)); return string.Empty;
            case "hold": Touch(Math.Max(1, Number(words, 1, 1)), Position(words, 2)); return string.Empty;
            case "key": return Key(words);
            case "click": return Click(line.Trim().Substring(5).Trim());
            case "slide": return Slide(words);
            case "show": return Show();
            case "background": Engine.ApplicationPause(true); return string.Empty;
            case "resume": Engine.ApplicationPause(false); return string.Empty;
            case "quit": Engine.Quit(); return string.Empty;
            default: return "Unknown command: " + words[0] + "\n";
        }
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame(FrameTime);
    }

    /// <summary>A finger goes down, stays for `frames` frames in all, and lifts in the frame after.</summary>
    public static void Touch(int frames, Vector2 position)
    {
        EventSystem.pointerOverUI = OverUI();
        Input.SetTouch(TouchPhase.Began, position);
        Frames(frames);
        Input.SetTouch(TouchPhase.Ended, position);
        Frames(1);
        EventSystem.pointerOverUI = false;
    }

    static string Key(string[] words)
    {
        KeyCode key;
        if (words.Length < 2 || !Enum.TryParse(words[1], true, out key)) return "Unknown key\n";
        Input.PressKey(key);
        Frames(1);
        return string.Empty;
    }

    static string Click(string name)
    {
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (b.gameObject.name != name) continue;
            if (!b.interactable) return name + " is not interactable\n";
            b.onClick.Invoke();
            Frames(1);
            return string.Empty;
        }
        return "No button " + name + " on screen\n";
    }

    static string Slide(string[] words)
    {
        float value;
        if (words.Length < 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return "slide NAME VALUE\n";
        foreach (Slider s in UnityEngine.Object.FindObjectsOfType<Slider>())
        {
            if (s.gameObject.name != words[1]) continue;
            s.value = value;
            Frames(1);
            return string.Empty;
        }
        return "No slider " + words[1] + " on screen\n";
    }

    /// <summary>A full-screen panel that takes raycasts is in front of the world, as in the scene.</summary>
    static bool OverUI()
    {
        foreach (Graphic g in UnityEngine.Object.FindObjectsOfType<Graphic>())
        {
            RectTransform rt = g.rectTransform;
            if (g.raycastTarget && rt != null && rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.one) return true;
        }
        return false;
    }

    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        s.Append("state: ").Append(GameController.currentState);
        if (PlayerController.instance != null) s.Append("  score: ").Append(PlayerController.instance.score);
        if (GameController.instance != null) s.Append("  coins: ").Append(GameController.instance.CoinParam);
        s.Append('\n');

        List<string> screens = new List<string>();
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
            foreach (Transform t in canvas.transform)
                if (t.gameObject.activeSelf && t.gameObject.name != "HUD") screens.Add(t.gameObject.name);
        s.Append("screens: ").Append(string.Join(", ", screens)).Append('\n');

        foreach (PlayerObject p in PlayerObject.players)
            if (p != null)
                s.AppendFormat(CultureInfo.InvariantCulture, "player {0}: {1} at ({2:F1}, {3:F1}){4}\n", p.playerID, p.currentState,
                    p.transform.position.x, p.transform.position.y, p.myTurn ? "  (turn)" : string.Empty);

        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.text.Length > 0) s.Append("  ").Append(t.gameObject.name).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
        foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
            s.AppendFormat(CultureInfo.InvariantCulture, "  {0}: {1:0.##} of {2:0.##}\n", slider.gameObject.name, slider.value, slider.maxValue);
        List<string> locked = new List<string>();
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
            if (!b.interactable) locked.Add(b.gameObject.name);
        if (locked.Count > 0) s.Append("  not interactable: ").Append(string.Join(", ", locked)).Append('\n');
        foreach (KeyValuePair<Rect, string> label in GUI.labels)
            s.Append("  label: ").Append(label.Value).Append('\n');
        return s.ToString();
    }

    static int Number(string[] words, int index, int fallback)
    {
        int n;
        return words.Length > index && int.TryParse(words[index], out n) ? n : fallback;
    }

    static Vector2 Position(string[] words, int index)
    {
        float x, y;
        if (words.Length > index + 1 && float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(words[index + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            return new Vector2(x, y);
        return new Vector2(Screen.width / 2f, Screen.height / 2f);
    }
}
