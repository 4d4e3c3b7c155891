/*
 * Shows emoji speech bubbles over a character and records which emoji have been shown. A name maps
 * to a sprite through emojiDictionary. A draw either creates a bubble at once, or queues the name
 * and retries from a coroutine once CanAddEmoji allows it. Each new bubble fades out the previous
 * one and is taken from a pool that EmojiPopup objects are returned to. Shown names go into a
 * static set, which is cleared on scene load and merged with the PlayerPrefs save on every draw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class Emoji
{
    public string name;
    public Sprite emojiSprite;
}

public class EmojiHandler : MonoBehaviour
{
    //  Serialized Variables
    [SerializeField]
    Emoji[] emojis;

    public Image emojiUIObject;

    [SerializeField]
    float currentIdleTime;

    [SerializeField]
    string[] idleEmojis;

    [SerializeField]
    GameObject emojiBubblePrefab;

    RecycleStack emojiBubbles;

    EmojiPopup activeEmoji;

    //  Properties
    [SerializeField]
    float idleTime = 20f;

    /// <summary>
    /// Names waiting in a coroutine; DrawEmojis checks this list so the same name is not queued
    /// twice.
    /// </summary>
    List<string> EmojiQueue = new List<string>();

    public Dictionary<string, Sprite> emojiDictionary = new Dictionary<string, Sprite>();

    /// <summary>
    /// Static, so every handler shares one record; once SaveEmojis has merged in the saved names,
    /// DrawEmojis also skips any emoji saved in an earlier session.
    /// </summary>
    private static HashSet<string> allCollectedEmoji = new HashSet<string>();

    //  Class Functions
    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    // Use this for initialization
    private void Start()
    {
        for (int i = 0; i < emojis.Length; i++)
        {
            emojiDictionary.Add(emojis[i].name, emojis[i].emojiSprite);
        }

        emojiBubbles = new	RecycleStack();

        // Randomises the idle delay per instance: a value of 20 becomes something from 20 to 40
        // seconds.
        idleTime += Random.Range(0f, idleTime);
    }

    public void DrawEmojis(string EmojiToPass, EmojiHandler otherPlayer = null)
    {
        // Each emoji shows once: a name already collected or already waiting is skipped.
        if (allCollectedEmoji.Contains(EmojiToPass) || EmojiQueue.Contains(EmojiToPass))
            return;

        if (!CanAddEmoji())
        {
            EmojiQueue.Add(EmojiToPass);
            StartCoroutine(DrawEmojiWhenAvailable(EmojiToPass, otherPlayer));
            return;
        }

        DrawEmojisRepeatable(EmojiToPass, otherPlayer);
    }

    public void DrawEmojisRepeatable(string EmojiToPass, EmojiHandler otherPlayer = null)
    {
        if (!CanAddEmoji())
        {
            EmojiQueue.Add(EmojiToPass);
            StartCoroutine(DrawEmojiWhenAvailableRepeatable(EmojiToPass, otherPlayer));
            return;
        }

        CreateEmoji(emojiDictionary[EmojiToPass]);
        allCollectedEmoji.Add(EmojiToPass);
        SaveEmojis();

        // The mirrored call passes no otherPlayer, so a draw is echoed on only one other handler.
        if (otherPlayer != null)
            otherPlayer.DrawEmojisRepeatable(EmojiToPass);
    }

    IEnumerator DrawEmojiWhenAvailable(string EmojisToPass, EmojiHandler otherPlayer = null)
    {
        yield return null;

        while (!CanAddEmoji())
            yield return null;

        // Removes every queued copy of the name, so the queue check in DrawEmojis does not reject
        // the name being drawn now.
        EmojiQueue.RemoveAll(x => { return x.Equals(EmojisToPass); });


        DrawEmojis(EmojisToPass, otherPlayer);
    }

    IEnumerator DrawEmojiWhenAvailableRepeatable(string EmojisToPass, EmojiHandler otherPlayer = null)
    {
        yield return null;

        while (!CanAddEmoji())
            yield return null;

        EmojiQueue.RemoveAll(x => { return x.Equals(EmojisToPass); });


        DrawEmojisRepeatable(EmojisToPass, otherPlayer);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        allCollectedEmoji.Clear();
    }
    // Update is called once per frame
    private void Update()
    {
        currentIdleTime += Time.deltaTime;

        // Integer Random.Range excludes 100, so once the idle time has passed there is a 1 in 100
        // chance per frame; drawing does not reset the timer, so emojis keep coming until a click
        // or touch.
        if (currentIdleTime > idleTime && Random.Range(0, 100) == 1)
        {
            DrawEmojisRepeatable("...");

            int rand = Random.Range(0, idleEmojis.Length);
            DrawEmojisRepeatable(idleEmojis[rand]);
        }

        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
        {
            currentIdleTime = 0f;
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            DrawEmojisRepeatable("MoneyBag");
        }
    }

    private bool CanAddEmoji()
    {
        return true;
    }

    private void CreateEmoji(Sprite _sprite)
    {
        // Only one bubble is current; the old one starts fading rather than going straight back to
        // the pool.
        if(activeEmoji)
        {
            activeEmoji.FadeOut();
        }
        //  Allocate new emoji object
        GameObject newEmojiObject = emojiBubbles.RetrieveOrCreate(emojiBubblePrefab);
        activeEmoji = newEmojiObject.GetComponent<EmojiPopup>();
        activeEmoji.Init(_sprite, this);
    }

    public void ReturnEmojiToStack(GameObject _popup)
    {
        // Clears activeEmoji only if the returning bubble is still the current one, so a newer
        // bubble keeps its reference.
        if (_popup == activeEmoji.gameObject)
            activeEmoji = null;
        emojiBubbles.Recycle(_popup);
    }

    public void SaveEmojis()
    {
        string savedEmojis = PlayerPrefs.GetString("EmojiUnlocked", string.Empty);
        // Split drops empty entries, so a blank save merges nothing; for example, saved 'A+B' with
        // the set {C} rewrites the key with A, B and C joined by '+' in the set's enumeration
        // order.
        savedEmojis = savedEmojis.TrimEnd('+');
        string[] emojisSeperated = savedEmojis.Split(new[] { '+' }, System.StringSplitOptions.RemoveEmptyEntries);
        int emojiCount = emojisSeperated.Length;
        for (int i = 0; i < emojiCount; i++)
        {
            if (!allCollectedEmoji.Contains(emojisSeperated[i]))
                allCollectedEmoji.Add(emojisSeperated[i]);
        }

        string newEmojiString = string.Empty;
        emojiCount = allCollectedEmoji.Count;

        foreach (var item in allCollectedEmoji)
        {
            newEmojiString += item + "+";
        }
        newEmojiString = newEmojiString.TrimEnd('+');
        PlayerPrefs.SetString("EmojiUnlocked", newEmojiString);
        PlayerPrefs.Save();
    }
}
