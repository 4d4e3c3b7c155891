/*
 * Shows an on-screen warning while a hazard is close to the main camera but not yet in view. Each
 * frame while the UI camera is active, it checks the horizontal distance to the hazard. On first
 * entering range it plays the alert for its enemy type and turns the warning on. It then keeps the
 * warning's height in step until the collider is inside the camera, when it hides the warning and
 * disables itself.
 */
using UnityEngine;

public class ShowWarning : MonoBehaviour
{

    private enum EnemyType
    {
        EAGLE,
        BOULDER,
        DRAGON
    }


    [SerializeField] private Collider2D m_collider;
    private Camera cam;
    private Camera mainCam;
    [SerializeField] private float distanceToStart;
    [SerializeField] private EnemyType enemyType = EnemyType.EAGLE;

    private bool playedAudio;

    void Awake()
    {
        cam = MonkeyUIController.instance.uiCamera;
        mainCam = Camera.main;
    }

    /// <summary>
    /// This also runs when Update sets enabled to false. Clearing playedAudio lets the alert play
    /// again after the component is re-enabled.
    /// </summary>
    void OnDisable()
    {
        playedAudio = false;
        MonkeyUIController.instance.gameUIController.ToggleWarning(false);
    }

    void UpdateWarningPos()
    {
        Vector3 warnPos = mainCam.WorldToScreenPoint(transform.position);
        // Height as a fraction of the screen: screen y 540 on a 1080-high screen gives 0.5.
        float pos = warnPos.y / Screen.height;
        MonkeyUIController.instance.gameUIController.SetWarningPos(pos);
    }

    // Update is called once per frame
    void Update()
    {
        if (cam.isActiveAndEnabled)
        {
            float dist = Mathf.Abs(mainCam.transform.position.x - transform.position.x);

            if (dist < distanceToStart)
            {
                if (playedAudio == false)
                {
                    if (enemyType == EnemyType.EAGLE)
                    {
                        AudioController.Play("Enemy_Eagle_Alert");
                    }
                    else if (enemyType == EnemyType.BOULDER)
                    {
                        AudioController.Play("Enemy_Boulder_Alert");
                    }
                    else if (enemyType == EnemyType.DRAGON)
                    {
                        AudioController.Play("Enemy_Dragon_Alert");
                    }

                    playedAudio = true;

                    MonkeyUIController.instance.gameUIController.ToggleWarning(true);
                }

                UpdateWarningPos();

                //check if end point is visible
                if (CameraScript.instance.CheckPointInCamera(m_collider.bounds))
                {
                    MonkeyUIController.instance.gameUIController.ToggleWarning(false);
                    enabled = false;
                }
            }
        }
    }
}
