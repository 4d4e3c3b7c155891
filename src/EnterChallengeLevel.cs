/*
 * A challenge-level select button that reads saved progress for its challenge type and sets its
 * border, animation and click handler from it. Progress is stored under the type name with its
 * first letter capitalised plus "Challenge", defaults to 1, and is compared with the prefab's
 * levelID: equal means the current level, lower means locked, higher means already passed.
 * RefreshButtonStates runs on every enable and clears listeners first, so repeated enables never
 * add EnterLevel twice. A click hands the prefab to GameController and disables the select screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EnterChallengeLevel : MonoBehaviour
{
    [SerializeField] private GameObject levelPrefab;
    private ChallengeModePrefab levelData;
    private Animator m_anim;

    [SerializeField] private GameObject unlockedBorder;
    [SerializeField] private GameObject timer;


    [SerializeField] public challengeTypes challengeType = challengeTypes.FloorIsLava;
    public static Dictionary<challengeTypes, bool> ShouldPlayUnlockAnim = new Dictionary<challengeTypes, bool>();

    public static bool ShouldShowOnReload = false;

    public static void Init()
    {
        // Seeds entries for enum values 1 and 2 only; keys already present are left as they are,
        // so calling Init again changes nothing.
        for (int i = 1; i < 3; i++)
        {
            if (!ShouldPlayUnlockAnim.ContainsKey((challengeTypes)i))
            {
                ShouldPlayUnlockAnim.Add((challengeTypes)i, false);
            }
        }
    }

    private void Awake()
    {
        m_anim = GetComponent<Animator>();
        levelData = levelPrefab.GetComponent<ChallengeModePrefab>();
    }

    public void EnterLevel()
    {
        AudioController.Play("UI_Select");
        // Adds 5 to the saved "Interstitial" counter on each entry; a missing key reads as 0.
        PlayerPrefs.SetInt("Interstitial", PlayerPrefs.GetInt("Interstitial") + 5);
        GameController.instance.StartChallengeLevel(levelPrefab);
        ChallengeModeLevelSelect.DisableAll();
    }

    public void SkipPrompt()
    {
        UIHandler.instance.AdventSkipUI.SetActive(true);
    }

    private void OnEnable()
    {
        RefreshButtonStates();
    }

    private void Update()
    {
        // Checks touch pointer 0 and the mouse pointer, so a tap or click over UI marks input as
        // consumed for GameController.
        if (EventSystem.current.IsPointerOverGameObject(0) || EventSystem.current.IsPointerOverGameObject())
        {
            GameController.InputConsumed = true;
        }
    }

    public void RefreshButtonStates()
    {
        string gamemode = char.ToUpper(challengeType.ToString()[0]) + challengeType.ToString().Substring(1) + "Challenge";

        int levelProg = PlayerPrefs.GetInt(gamemode, 1);
        GetComponent<Button>().onClick.RemoveAllListeners();
        timer.SetActive(false);
        if (levelProg == levelData.levelID)
        {
            m_anim.Play("Idle");
            unlockedBorder.SetActive(true);
            GetComponent<Button>().onClick.AddListener(EnterLevel);
        }
        else if (levelProg < levelData.levelID)
        {
            m_anim.Play("Idle");
            unlockedBorder.SetActive(false);
        }
        else if (levelProg > levelData.levelID)
        {
            // Plays the unlock animation only on the level just below progress, and only while the
            // last-viewed key still equals levelProg - 1 (a missing key defaults to that).
            // Example: progress 4, level 3, key absent: it plays and the key becomes 4, so it
            // plays once per new unlock.
            if (levelData.levelID == levelProg - 1 && PlayerPrefs.GetInt(gamemode + "_lastViewedUnlock", levelProg - 1) == levelProg - 1)
            {
                m_anim.Play("Idle");
                ShouldPlayUnlockAnim[challengeType] = false;
                // The delay uses real time, so it still elapses while timeScale is 0.
                StartCoroutine(playUnlockAnimAfter(1f));
                PlayerPrefs.SetInt(gamemode + "_lastViewedUnlock", levelProg);
            }
            else
            {
                m_anim.Play("Unlocked_Idle");
            }
            unlockedBorder.SetActive(false);
            GetComponent<Button>().onClick.AddListener(EnterLevel);
        }
    }

    IEnumerator playUnlockAnimAfter(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        m_anim.Play("Unlock");
    }
}
