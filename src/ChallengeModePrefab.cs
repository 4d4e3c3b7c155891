/*
 * Runs one challenge level and hands out its reward. On Awake it becomes the single instance,
 * destroying the GameObject of any earlier one. It then looks up the index of the skin whose name
 * matches characterUnlock, sets the game to PLAYING, resets the score text to "0" and caches every
 * PlayerObject in the scene. Win runs its body once: it calls GiveReward, freezes the first two
 * cached players and, for FloorIsLava, unlocks achievements by levelID. GiveReward compares a
 * per-challenge-type progress value in PlayerPrefs with levelID to decide between showing the
 * reward and quitting straight away.
 */
using UnityEngine;

public class ChallengeModePrefab : MonoBehaviour
{
	[Tooltip("Only neccessary so that I can unlock the next level appropriately")]
	public int levelID = 0;
	private int characterUnlockID = 0;
	[Header("Character Unlock")]
	[Tooltip("Pass character name strings to be unlocked!")]
	[SerializeField]
	private string characterUnlock = "Christmas Elves";
	[HideInInspector]
	public GameObject myPrefab;

	public challengeTypes challengeType = challengeTypes.FloorIsLava;

	[HideInInspector]
	public static bool quitting = false;
	public static ChallengeModePrefab inst = null;

	private int platformCount = 0;

	PlayerObject[] players;

	bool complete = false;

	private void Awake()
	{
		if (inst == null)
		{
			inst = this;
		}
		else
		{ 
			// The newest instance wins, so the older one's whole GameObject is removed rather than
			// this one.
			Destroy(inst.gameObject);
			inst = this;
		}
		// If no skin name matches, characterUnlockID keeps its default of 0 and skin 0 becomes the
		// reward.
		for(int i = 0; i < PlayerController.instance.skinInfo.Length; i++)
{
			if(PlayerController.instance.skinInfo[i].name.Equals(characterUnlock))
			{
				characterUnlockID = i;
				break;
			}
		}
		//Set game state, update UI
		GameController.currentState = GameStates.PLAYING;
		UIHandler.instance.UpdateUI();
		UIChallengeScoreUpdater.inst.UpdateText("0");
		players = FindObjectsOfType<PlayerObject>();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Win()
	{
		//The challenge mode is finished! Freeze the players etc. and give a reward!
		if (!complete)
		{
			GiveReward();
			complete = true;
			//Freeze the players so no more score can be gained or lost off screen
			players[0].m_rigidBody.isKinematic = true;
			players[1].m_rigidBody.isKinematic = true;
			if (challengeType == challengeTypes.FloorIsLava)
			{
				// Both checks run independently, so a levelID of 12 or more unlocks both
				// achievements.
				if (levelID >= 5)
					GameCenterHandler.UnlockAchievement("ACHIEVEMENT_ID_LEVEL_5"); //main one is 12, but give them this one if they get to 5
				if (levelID >= 12)
					GameCenterHandler.UnlockAchievement("ACHIEVEMENT_ID_LEVEL_12");
			}
		}
	}
	public void GiveReward()
	{
		// Builds the progress key from the enum name with its first letter upper-cased plus
		// "Challenge", e.g. FloorIsLava gives "FloorIsLavaChallenge".
		string key = char.ToUpper(challengeType.ToString()[0]) + challengeType.ToString().Substring(1) + "Challenge";
		// A missing key reads as 1, so level 1 is the first one that can reward; a stored value
		// that differs from levelID means this level is not the current one to reward, and the
		// else branch runs.
		if (PlayerPrefs.GetInt(key,1) == levelID)
		{
			//Show reward popup, unlock character etc.
			string skinName = PlayerController.instance.skinInfo[characterUnlockID].name;
			AdventRewardMeshSpawner.instances[challengeType].SetObjectsToSpawn(PlayerController.instance.skinInfo[characterUnlockID].player1Model, PlayerController.instance.skinInfo[characterUnlockID].player2Model, PlayerController.instance.skinInfo[characterUnlockID].name);

			SkinManager.UnlockChar(skinName);
			AdventRewardMeshSpawner.instances[challengeType].SetObjectsToSpawn(PlayerController.instance.skinInfo[characterUnlockID].player1Model, PlayerController.instance.skinInfo[characterUnlockID].player2Model, PlayerController.instance.skinInfo[characterUnlockID].name);
			// Activates the parent of the spawner, which holds the reward popup; both of its
			// buttons quit challenge mode.
			AdventRewardMeshSpawner.instances[challengeType].transform.parent.gameObject.SetActive(true);
			AdventRewardMeshSpawner.instances[challengeType].SetupEquipNowButton(characterUnlockID, new UnityEngine.Events.UnityAction[]{ delegate() { 
				GameController.instance.QuitChallengeMode(true);
                }});
			AdventRewardMeshSpawner.instances[challengeType].SetAwesomeButtonFunc(new UnityEngine.Events.UnityAction[] { delegate () {
				GameController.instance.QuitChallengeMode(true);
			} });
			SkinManager.SavePurchases();
			EnterChallengeLevel.ShouldShowOnReload = true;
			if (PlayerPrefs.GetInt(key, 1) == levelID) {
				// Moves stored progress on to the next level, so replaying this level takes the
				// else branch, and flags the unlock animation for this challenge type.
				PlayerPrefs.SetInt(key, levelID + 1);
				EnterChallengeLevel.ShouldPlayUnlockAnim[challengeType] = true;
			}
		}
		else
		{
			GameController.instance.QuitChallengeMode(true);
		}
	}

	public int GetPlatformCount()
	{
		return platformCount;
	}
}
