/*
 * Shows a tappable jackpot object that offers coins for watching a rewarded ad, at most once per
 * cooldown. Awake keeps the first instance as a singleton. Start, and a successful ad, call Reset.
 * Reset reads a Unix timestamp stored in PlayerPrefs under "Goat" to decide whether the parent
 * object is shown, and rolls the coin amount, saved under "RandomCoinVal". Update turns a tap on
 * this collider into a confirmation popup whose Yes button runs AdWatchCallback, which pays out
 * through GameController once the ad succeeds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;

public class JackpotBonus : MonoBehaviour
{
    public static JackpotBonus instance = null;
    private bool tapped = false;
    [SerializeField]
    private Text coinText;
    private GameObject parentObj;
    private int coinsToAdd = 0;

    [SerializeField]
    int minCoins = 100;
    [SerializeField]
    int maxCoins = 500;
    [SerializeField]
    private int timeBetweenJackpotGoats = 120;

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// The parent is hidden whenever no rewarded ad is ready, and otherwise shown only once
    /// timeBetweenJackpotGoats seconds have passed since the stored timestamp.
    /// </summary>
    public void Reset()
    {
        if (!AdManager.IncentivizedAdAvaialable())
        {
            parentObj.SetActive(false);
            return;
        }

        if (instance == this)
        {
            int lastGoatVal = 0;
            lastGoatVal = PlayerPrefs.GetInt("Goat");

            // Seconds since the Unix epoch, truncated to int.
            int time = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1).ToUniversalTime()).TotalSeconds;

            //If player has no time on the saved value, create a new one
            if (lastGoatVal == 0)
            {
                PlayerPrefs.SetInt("Goat", time);
            }
                                    
            // Loaded before the cooldown check so that, while the object is hidden, coinsToAdd
            // still holds the amount rolled when it was last shown.
            coinsToAdd = PlayerPrefs.GetInt("RandomCoinVal");

            // On first run lastGoatVal is still 0, so the difference exceeds the cooldown and the
            // object appears at once. Example: saved 1,000,000, now 1,000,100, cooldown 120: 100 <
            // 120, so it stays hidden.
            if (time - lastGoatVal < timeBetweenJackpotGoats)
            {
                parentObj.SetActive(false);
                return;
            }

            parentObj.SetActive(true);

            // Unity's integer Random.Range excludes the maximum, so the defaults give 100 to 499.
            coinsToAdd = Random.Range(minCoins, maxCoins);
            PlayerPrefs.SetInt("RandomCoinVal", coinsToAdd);
            coinText.text = coinsToAdd.ToString();

            // Restarts the cooldown from the moment the jackpot is shown.
            PlayerPrefs.SetInt("Goat", time);
        }
    }

    /// <summary>
    /// Only the first instance registers and keeps a handle to its parent; any later instance
    /// destroys its whole parent object.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            parentObj = transform.parent.gameObject;
        }
        else
        {
            Destroy(transform.parent.gameObject);
        }
    }

    private void Start()
    {
        Reset();
    }

    private void Update()
    {
        if (!GameController.InputConsumed && Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began && GameController.currentState != GameStates.CHARSELECT)
            {
                if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    // A cast with radius 0.1 and zero direction finds colliders on the Jackpot
                    // layer at the tap point; other layers are ignored.
                    RaycastHit2D hit2D = Physics2D.CircleCast(wp, 0.1f, Vector2.zero, 0.5f, 1 << LayerMask.NameToLayer("Jackpot"));

                    if (hit2D)
                    {
                        // Only a hit on this object's own collider opens the offer.
                        if (hit2D.collider.gameObject == gameObject)
                        {
                            UIPopup.DisplayTextOptions("Watch an ad for " + coinsToAdd.ToString() + " coins?", AdWatchCallback, UIPopup.Close, "Yes", "No");
                            // Marks the touch as handled so other code checking
                            // GameController.InputConsumed skips it.
                            GameController.InputConsumed = true;
                            tapped = true;
                            AudioController.Play("Ad_Goat");
                            AudioController.Play("UI_Select");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ad availability is checked again when the player answers, not only when Reset ran.
    /// </summary>
    void AdWatchCallback()
    {
        if (AdManager.IncentivizedAdAvaialable())
        {
            AdManager.ShowVideoAd(() =>
            {
                //Successful video callback, give reward
                int coinsToGive = coinsToAdd;
                // Pays the copy taken on the line above, because the Reset below can replace
                // coinsToAdd with a new roll or the saved value.
                GameController.instance.CoinParam += coinsToGive;

                UIPopup.DisplayTextSingleButton("You got " + coinsToGive.ToString() + " bonus Coins!", "Okay");

                //Reset multiplier so that payout is not doubled
                PlayerController.instance.coinsCollectedThisRound = 0;
                //Reset ad display
                AnalyticController.instance.WatchedAdType("Tocan");
                // Hides the object unless timeBetweenJackpotGoats seconds have passed since it was
                // shown; if they have, a new amount is rolled.
                Reset();
            }, () =>
            {
                //Failed watch
                return;

            }, () =>
            {
                //Skipped ad
                UIPopup.DisplayTextSingleButton("No reward given because ad was skipped", "Okay");
                // A skipped ad hides the object without touching the stored timestamp, so the next
                // Reset decides again.
                parentObj.SetActive(false);
                return;
            });
        }
        else
        {
            UIPopup.DisplayTextSingleButton("Try again later!", "Okay!");
        }

        int time = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1).ToUniversalTime()).TotalSeconds;
    }

    void OnDestroy()
    {
    }
}
