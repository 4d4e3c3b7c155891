/*
 * Hides a coin and adds to GameController.CoinParam when a Player-layer collider touches it, then
 * shows it again on re-enable so the same object can be reused. OnEnable and both trigger handlers
 * share the collected flag and the cached collider. Enabling clears the flag and shows the meshes;
 * collecting sets it and hides them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Coin : MonoBehaviour
{

    public GameObject CoinPopPrefab;

    static RecycleStack popupCoins = new RecycleStack();
    /// <summary>
    /// Stays true from collection until the next OnEnable, so the trigger-stay handler can't count
    /// a coin that trigger entry already counted.
    /// </summary>
    bool collected = false;
    [SerializeField] ParticleSystem PopupPFX;

    Collider2D m_col;

    // Use this for initialization
    void OnEnable()
    {
        if(m_col == null)
        {
            m_col = GetComponent<Collider2D>();
        }
        SetMeshRenderers(transform, true);
        // Stopped after SetMeshRenderers, which plays every child particle system, so the popup
        // effect stays off even if it is one of those children.
        if(PopupPFX)
        {
            PopupPFX.Stop();
        }
        collected = false;
        m_col.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if(!collected && col.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            // Shows the coin emoji only when PlayerController reports no coins collected yet this
            // round.
            if(PlayerController.instance.coinsCollectedThisRound == 0)
            {
                col.GetComponent<PlayerObject>().myEmojiHandler.DrawEmojis("Coin");
            }
            GameController.instance.CoinParam += 1;
            // With the HasFPP preference at 1, each coin adds 2 instead of 1, so five coins raise
            // CoinParam by 10.
            if (PlayerPrefs.GetInt("HasFPP") == 1)
            {
                GameController.instance.CoinParam += 1;
            }

            collected = true;
            SetMeshRenderers(transform, false);
            // Played after SetMeshRenderers has stopped all child particle systems, so the popup
            // isn't cut off if it sits among them.
            if (PopupPFX)
            {
                PopupPFX.Play();
            }
            m_col.enabled = false;

            
            if(PlayerController.instance.coinsCollectedThisRound == 15)
            {
                var player = col.GetComponent<PlayerObject>();
                player.myEmojiHandler.DrawEmojis("MoneyBag", player.otherPlayerObject.myEmojiHandler);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (!collected && col.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            if (PlayerController.instance.coinsCollectedThisRound == 0)
            {
                col.GetComponent<PlayerObject>().myEmojiHandler.DrawEmojis("Coin");
            }
            GameController.instance.CoinParam += 1;
            if (PlayerPrefs.GetInt("HasFPP") == 1)
            {
                GameController.instance.CoinParam += 1;
            }

            collected = true;
            SetMeshRenderers(transform, false);
            if (PopupPFX)
            {
                PopupPFX.Play();
            }

            if (PlayerController.instance.coinsCollectedThisRound == 15)
            {
                var player = col.GetComponent<PlayerObject>();
                player.myEmojiHandler.DrawEmojis("MoneyBag", player.otherPlayerObject.myEmojiHandler);
            }

        }
    }

    /// <summary>
    /// Walks the whole hierarchy below parentObj depth-first, leaving parentObj itself untouched.
    /// It turns every MeshRenderer on or off and plays or stops every ParticleSystem to match
    /// state.
    /// </summary>
    void SetMeshRenderers(Transform parentObj, bool state)
    {
        foreach(Transform child in parentObj)
        {
            SetMeshRenderers(child, state);
            MeshRenderer mr = child.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                mr.enabled = state;
            }

            ParticleSystem pfx = child.GetComponent<ParticleSystem>();
            if(pfx != null)
            {
                if(state)
                {
                    pfx.Play();
                }
                else
                {
                    pfx.Stop();
                }
            }
        }
    }

}
