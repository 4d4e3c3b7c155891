/*
 * Keeps a list of colored log lines and draws them on screen with IMGUI, oldest at the top. The
 * static Log methods reach a single instance, which EnsureInstance finds in the scene or creates
 * on a new GameObject. Messages are split into one entry per line. Each OnGUI trims the list to
 * the lines that fit the screen, then stacks them downward at a fixed line height.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
    public enum LogTypes { Regular, Warning, Error }

    public class DebugLogEntry
    {
        public string message;
        public LogTypes logType;

        public DebugLogEntry(string _message, LogTypes _logType)
        {
            message = _message;
            logType = _logType;
        }
    }

    private const float PaddingX = 10f;
    private const float PaddingY = 10f;
    private const float SpacingY = 0f;

    private int m_maxCount;
    private List<DebugLogEntry> m_entries = new List<DebugLogEntry>();
    /// <summary>
    /// The rect is set from the screen size when the component wakes and is not updated on a
    /// resize.
    /// </summary>
    private Rect m_rect;
    private float m_lineHeight;

    private static DebugConsole s_instance;


    private static DebugConsole instance
    {
        get { EnsureInstance(); return s_instance; }
    }


    /// <summary>
    /// Adding the component runs its Awake, which stores s_instance for the instance getter.
    /// </summary>
    public static void EnsureInstance()
    {
        if (s_instance == null)
        {
            s_instance = FindObjectOfType(typeof(DebugConsole)) as DebugConsole;

            if (s_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "DebugConsole";
                go.AddComponent<DebugConsole>();
            }
        }
    }

    private void Prune()
    {
        if (m_entries.Count > m_maxCount)
        {
            m_entries.RemoveRange(0, m_entries.Count - m_maxCount);
        }
    }

    private void ClearEntries()
    {
        m_entries.Clear();
    }

    private void AddEntry(DebugLogEntry entry)
    {
        // Splitting keeps every entry one line tall, which the fixed m_lineHeight used in OnGUI
        // relies on.
        if (entry.message.Contains("\n"))
        {
            string[] parts = entry.message.Split('\n');
            for (int i = 0; i < parts.Length; ++i)
            {
                DebugLogEntry e = new DebugLogEntry(parts[i], entry.logType);
                m_entries.Add(e);
            }
        }
        else
        {
            m_entries.Add(entry);
        }
    }

    private static void Log(DebugLogEntry entry)
    {
        instance.AddEntry(entry);
    }

    public static void Log(string message, LogTypes logType = LogTypes.Regular)
    {
        Log(new DebugLogEntry(message, logType));
    }

    public static void LogWarning(string message)
    {
        Log(message, LogTypes.Warning);
    }

    public static void LogError(string message)
    {
        Log(message, LogTypes.Error);
    }

    public static void Clear()
    {
        instance.ClearEntries();
    }

    /// <summary>
    /// The one-argument call inside resolves to Unity's Object.DontDestroyOnLoad, not to this
    /// parameterless method.
    /// </summary>
    public static void DontDestroyOnLoad()
    {
        DontDestroyOnLoad(instance.gameObject);
    }

    private void Awake()
    {
        if (s_instance != null)
        {
            // Removes only this duplicate component, not its GameObject.
            Destroy(this);
        }
        else
        {
            s_instance = this;
            m_rect = new Rect(PaddingX, PaddingY, Screen.width - 2 * PaddingX, Screen.height - 2 * PaddingY);
        }
    }

    private void OnGUI()
    {
        if (m_entries.Count == 0)
        {
            return;
        }

        // Measured lazily inside OnGUI because GUI.skin is only usable there; it is the height of
        // the first entry at the rect's width.
        if (m_lineHeight == 0f)
        {
            m_lineHeight = GUI.skin.label.CalcHeight(new GUIContent(m_entries[0].message), m_rect.width);
        }

        if (m_maxCount == 0)
        {
            // Counts the lines that fit the screen: a 1080-pixel screen with 10-pixel padding and
            // 20-pixel lines gives (1080 - 20) / 20 = 53.
            m_maxCount = (int)((Screen.height - PaddingY * 2f) / m_lineHeight);
        }

        // Drops the oldest entries beyond m_maxCount; entries are trimmed only here, while
        // drawing.
        Prune();

        // Restarts at the top each frame, then moves down one line per entry.
        m_rect.y = PaddingY;

        for (int i = 0; i < m_entries.Count; ++i)
        {
            DebugLogEntry e = m_entries[i];
            switch (e.logType)
            {
                case LogTypes.Regular:
                    GUI.color = Color.white;
                    break;
                case LogTypes.Warning:
                    GUI.color = Color.yellow;
                    break;
                case LogTypes.Error:
                    GUI.color = Color.red;
                    break;
            }

            GUI.Label(m_rect, e.message);

            m_rect.y += m_lineHeight;
        }
    }

}
