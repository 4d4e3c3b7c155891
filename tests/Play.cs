using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as a fresh launch does: engine, game and stand-in statics as new, saved data
/// in a folder of its own, then the host's scene, woken and one frame run.
/// </summary>
public static class Play
{
    static readonly string Root = Path.Combine(Path.GetTempPath(), "ropegame-tests-" + Environment.ProcessId);

    public static void Start(int seed = 1, bool keepSave = false)
    {
        Engine.Reset();
        ResetStatics();
        if (!keepSave && Directory.Exists(Root)) Directory.Delete(Root, true);
        Application.persistentDataPath = Root;
        PlayerPrefs.Reload();
        Debug.errors.Clear();
        UnityEngine.Random.InitState(seed);
        Scene.Load();
        Commands.Frames(1);
    }

    /// <summary>Quits and starts again on the same saved data, as a player relaunching the game.</summary>
    public static void Restart()
    {
        Engine.Quit();
        Start(2, true);
    }

    static List<KeyValuePair<FieldInfo, object>> s_initial;

    /// <summary>Statics as a new process has them, from what they held before the first run.</summary>
    static void ResetStatics()
    {
        if (s_initial == null)
        {
            s_initial = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Assembly a in new[] { typeof(GameController).Assembly, typeof(AdManager).Assembly })
                foreach (Type t in a.GetTypes())
                {
                    if (t.IsGenericTypeDefinition || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))) continue;
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) s_initial.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in s_initial)
        {
            FieldInfo f = pair.Key;
            object v = pair.Value;
            if (v == null || v is ValueType || v is string || v is Delegate)
            {
                if (!f.IsInitOnly) f.SetValue(null, v);
                continue;
            }
            Array array = v as Array;
            object fresh = array != null ? Array.CreateInstance(array.GetType().GetElementType(), array.Length)
                : v.GetType().GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(v.GetType()) : v;
            if (!f.IsInitOnly) f.SetValue(null, fresh);
            else if (f.GetValue(null) is System.Collections.IList list) list.Clear();
            else if (f.GetValue(null) is System.Collections.IDictionary dict) dict.Clear();
        }
    }

    public static void Run(string commands)
    {
        foreach (string line in commands.Split(';')) Commands.Run(line);
    }

    public static PlayerObject Player(int id) { return PlayerObject.players[id - 1]; }

    /// <summary>The ground spawner's tiers as the scene laid them: easy, hazard, hard.</summary>
    public static PlatformDifficultyContainer[] Kits()
    {
        return (PlatformDifficultyContainer[])typeof(GroundSpawner).GetField("kits", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GroundSpawner.instance);
    }

    /// <summary>The object of that name that is on screen (active in the scene), or null.</summary>
    public static GameObject Find(string name) { return GameObject.Find(name); }

    public static string Text(string name) { return Find(name).GetComponent<UnityEngine.UI.Text>().text; }

    public static void NoErrors() { Assert.Empty(Debug.errors); }
}
