/*
 * Shows a two-part reward reveal. SetObjectsToSpawn stores two prefabs and a name, and then either
 * StartUnlockMoment or enabling the object clones them under a child holder. The clones are moved
 * to the UI layer, and the call plays the box animation and two sounds. A coroutine then spins the
 * clones in opposite directions and swaps the "???" label for the name. Disabling the object or
 * calling CleanupUnlockMoment destroys the clones and stops the coroutine. The two button methods
 * replace the listeners on the equip and confirm buttons.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

// ReSharper disable once InconsistentNaming
public class RewardMeshSpawner : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the latest instance that has woken, so Start only fills it if it is still
    /// empty.
    /// </summary>
    public static RewardMeshSpawner instance;

    [SerializeField] private float scale;
    [SerializeField] private float ScaleUpAnimTime;
    [SerializeField] private float RotationSpeed;

    [SerializeField] private float offset;
    [SerializeField] private UnityEngine.UI.Text nameText;
    
    [SerializeField] private GameObject playerBoxMesh;
    [SerializeField] private Animator rewardAnimator;
    
    public UnityEngine.UI.Button equipNowButton;
    public UnityEngine.UI.Button awesomeButton;
    
    protected Transform Locator;
    protected GameObject leftMesh, leftMeshInst, rightMesh, rightMeshInst;
    /// <summary>
    /// Created in Awake as a child of this transform. Clones are parented here, so cleanup can
    /// reset one transform's scale and rotation.
    /// </summary>
    protected GameObject parentObject;
    protected string charName = string.Empty;
    private Vector3 spawnRotation = new Vector3(0,90,0);

    private void Awake()
    {
        instance = this;
        Locator = transform;
        
        parentObject = new GameObject();
        parentObject.transform.SetParent(Locator, false);
        parentObject.transform.localPosition = Vector3.zero;
    }

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void OnEnable()
    {
        // Does nothing until SetObjectsToSpawn has supplied both prefabs, so an enable before that
        // shows nothing.
        if (leftMesh != null && rightMesh != null)
        {
            playerBoxMesh.GetComponent<PlayAnim>().PlayAnimation();
            SpawnAndAnimate();
            AudioController.Play("Bonus");
            AudioController.Play("UI_Purchase");
            
        }
    }
    
    public void StartUnlockMoment()
    {
        if(leftMesh != null && rightMesh != null)
        {
            nameText.text = "???";
            playerBoxMesh.GetComponent<PlayAnim>().PlayAnimation();
            rewardAnimator.Play("In",0,0);
            // Playing "In" from time zero and then updating by one frame applies the first pose
            // now rather than on the next animator tick.
            rewardAnimator.Update(Time.deltaTime);
            
            
            SpawnAndAnimate();
            AudioController.Play("Bonus");
            AudioController.Play("UI_Purchase");
        }
    }

    void OnDisable()
    {
        CleanupUnlockMoment();
        nameText.text = "???";
    }

    public void CleanupUnlockMoment()
    {
        // These checks use Unity's object comparison, so clones that are already destroyed are
        // skipped.
        if (leftMeshInst != null)
        {
            Destroy(leftMeshInst);
        }
        
        if (rightMeshInst != null)
        {
            Destroy(rightMeshInst);
        }
        
        parentObject.transform.localScale = Vector3.one;
        parentObject.transform.rotation = Quaternion.identity;
        // ScalingAnimation loops forever, so this is the only thing that ends it.
        StopAllCoroutines();
    }

    public void SetObjectsToSpawn(GameObject left, GameObject right, string unlockName)
    {
        leftMesh = left;
        rightMesh = right;
        charName = unlockName;
    }

    /// <summary>
    /// Depth-first walk that sets the layer on the object and on every descendant.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    public void SpawnAndAnimate()
    {
        // Rotation in ScalingAnimation scales with Time.deltaTime, so with a time scale of zero
        // the clones would not turn.
        Time.timeScale = 1f;
        
        leftMeshInst = Instantiate(leftMesh);
        rightMeshInst = Instantiate(rightMesh);

        leftMeshInst.transform.SetParent(parentObject.transform, false);
        rightMeshInst.transform.SetParent(parentObject.transform, false);
        
        // The clones sit half of offset either side of the holder. For example, offset 2 puts them
        // at x = 1 and x = -1.
        leftMeshInst.transform.localPosition = new Vector3(offset * .5f, 0, 0);
        rightMeshInst.transform.localPosition = new Vector3(-offset * 0.5f, 0, 0);
        
        leftMeshInst.transform.localScale = Vector3.one;
        rightMeshInst.transform.localScale = Vector3.one;
        // Turns each clone 90 degrees about Y on top of its prefab rotation.
        leftMeshInst.transform.Rotate(spawnRotation);
        rightMeshInst.transform.Rotate(spawnRotation);
        
        // Runs after parenting, so both clones and all their children take the UI layer.
        SetLayerRecursively(parentObject, LayerMask.NameToLayer("UI"));
        StartCoroutine(ScalingAnimation());
    }

    IEnumerator ScalingAnimation()
    {
        // The timer uses unscaled time, so the name appears 2.25 real seconds after spawning
        // whatever the time scale. The spin uses scaled deltaTime: RotationSpeed 90 gives 90
        // degrees per second for each clone, in opposite directions.
        float timer = 0;
        while(true)
        {
            Time.timeScale = 1f;
            timer += Time.unscaledDeltaTime;
            // The Equals check makes the label assignment happen once instead of every frame.
            if (timer > 2.25f && !nameText.text.Equals(charName))
            {
                nameText.text = charName;
            }

            leftMeshInst.transform.Rotate(Vector3.up * RotationSpeed * Time.deltaTime,Space.Self);
            rightMeshInst.transform.Rotate(-Vector3.up * RotationSpeed * Time.deltaTime,Space.Self);
            
            yield return null;
        }
    }
    
    /// <summary>
    /// Clears the button, then adds one listener that resets players 0 and 1, applies skin id and
    /// calls Die. The extra actions follow in the order given. The array is null only if a caller
    /// passes null explicitly.
    /// </summary>
    public virtual void SetupEquipNowButton(int id, params UnityAction[] func)
    {
        equipNowButton.onClick.RemoveAllListeners();
        equipNowButton.onClick.AddListener(delegate
        {
            PlayerController.instance.Players[0].Reset();
            PlayerController.instance.Players[1].Reset();
            PlayerController.instance.SetSkin(id);
            GameController.instance.Die();
        });
        
        if (func != null)
        {
            for (int i = 0; i < func.Length; ++i)
            {
                equipNowButton.onClick.AddListener(func[i]);
            }
        }
    }

    /// <summary>
    /// Replaces every existing listener with the given actions, in order. Passing none leaves the
    /// button with no listeners.
    /// </summary>
    public virtual void SetAwesomeButtonFunc(params UnityAction[] func)
    {
        awesomeButton.onClick.RemoveAllListeners();
        
        if (func != null)
        {
            for (int i = 0; i < func.Length; ++i)
            {
                awesomeButton.onClick.AddListener(func[i]);
            }
        }
    }
}
