// Stand-in for the audio toolkit's AudioController: plays sounds by id (no sound is made here).
// It records what is playing (until Stop), every id played in order, and the category and global
// volumes.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    /// <summary>Every id passed to Play, in the order played (for tests).</summary>
    public static readonly List<string> PlayedIds = new List<string>();

    // The latest AudioObject of each id that is playing; Stop removes the id.
    private static readonly Dictionary<string, AudioObject> playing = new Dictionary<string, AudioObject>();
    private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
    private static float globalVolume = 1f;

    /// <summary>The volumes set per category so far (for tests).</summary>
    public static IReadOnlyDictionary<string, float> CategoryVolumes
    {
        get { return categoryVolumes; }
    }

    public static AudioObject Play(string audioID)
    {
        return StartSound(audioID, Vector3.zero, null);
    }

    public static AudioObject Play(string audioID, Transform parentObj)
    {
        Vector3 position = parentObj != null ? parentObj.position : Vector3.zero;
        return StartSound(audioID, position, parentObj);
    }

    public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj = null)
    {
        return StartSound(audioID, worldPosition, parentObj);
    }

    /// <summary>Stops every playing sound with this id; false when none was playing.</summary>
    public static bool Stop(string audioID)
    {
        return playing.Remove(audioID);
    }

    public static bool IsPlaying(string audioID)
    {
        return playing.ContainsKey(audioID);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    public static void SetGlobalVolume(float volume)
    {
        globalVolume = volume;
    }

    public static float GetGlobalVolume()
    {
        return globalVolume;
    }


    private static AudioObject StartSound(string audioID, Vector3 position, Transform parent)
    {
        AudioObject audioObject = new AudioObject(audioID, position, parent);
        playing[audioID] = audioObject;
        PlayedIds.Add(audioID);
        return audioObject;
    }
}

/// <summary>One sound started by AudioController.Play: its id, where it plays and what it follows.</summary>
public class AudioObject
{
    public readonly string audioID;
    public readonly Vector3 position;
    public readonly Transform parent;

    public AudioObject(string audioID, Vector3 position, Transform parent)
    {
        this.audioID = audioID;
        this.position = position;
        this.parent = parent;
    }
}
