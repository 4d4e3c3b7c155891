/*
 * Scrolls a row of skybox tiles with the camera and blends the skybox material between the two
 * tiles either side of the origin. Start makes two copies of each tile prefab and lines them up
 * offset apart. Each Update moves the row by MoveSpeed times the camera's x and loads the textures
 * of the tiles next to zero into the material's two texture sets. It then sets _Blend from their
 * position and moves the rearmost tile to the front once the row has passed it.
 */
using UnityEngine;

public class SkyBoxTile : MonoBehaviour
{
    public static SkyBoxTile instance = null;

    public GameObject[] skyboxTiles;
    private GameObject[] skyboxTileInstances;
    public float offset;
    private GameObject cameraObj;
    private int shuffle = 1;
    public float MoveSpeed = 0.25f;

    public Material skyboxMat;

    [SerializeField] private float lerpVal;
    private int lerpDir = -1;
    [SerializeField] private Texture2D[] SkyboxTex = new Texture2D[2], SkyboxTexTop = new Texture2D[2];

    private Vector3 startPos;

    void Start()
    {
        instance = this;

        startPos = transform.position;

        // Two copies per prefab, so prefabs A, B give A, A, B, B, each placed offset along world x
        // from the one before.
        skyboxTileInstances = new GameObject[skyboxTiles.Length * 2];

        int cnt = 0;
        for (int i = 0; i < skyboxTiles.Length; i++)
        {
            skyboxTileInstances[cnt] = Instantiate(skyboxTiles[i], transform, false);

            if (i == 0)
            {
                skyboxTileInstances[cnt].transform.localPosition = Vector3.zero;
            }
            else
            {
                Vector3 pos = skyboxTileInstances[cnt].transform.position;
                pos.x = skyboxTileInstances[cnt - 1].transform.position.x + offset;
                skyboxTileInstances[cnt].transform.position = pos;
            }

            cnt++;
            skyboxTileInstances[cnt] = Instantiate(skyboxTiles[i], transform, false);

            if (cnt == 0)
            {
                skyboxTileInstances[cnt].transform.localPosition = Vector3.zero;
            }
            else
            {
                Vector3 pos = skyboxTileInstances[cnt].transform.position;
                pos.x = skyboxTileInstances[cnt - 1].transform.position.x + offset;
                skyboxTileInstances[cnt].transform.position = pos;
            }

            cnt++;
        }

        shuffle = 0;

        cameraObj = Camera.main.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        // Parallax: a camera at x 40 with MoveSpeed 0.25 puts the row at local x -10.
        Vector3 newPos = new Vector3(-cameraObj.transform.position.x * MoveSpeed, transform.localPosition.y,
            transform.localPosition.z);

        transform.localPosition = newPos;

        int texCount = 0;
        for (int i = 0; i < skyboxTileInstances.Length; i++)
        {
            float xPos = transform.localPosition.x + skyboxTileInstances[i].transform.localPosition.x;
            // A tile whose xPos lies in [-offset, 0] fills the first texture set, and one in [0,
            // offset] fills the second; textures are only set when they change.
            if (xPos >= -offset && xPos <= 0.0f)
            {
                lerpVal = xPos;

                if (SkyboxTex != null && SkyboxTex.Length > 0 && SkyboxTex[0] != skyboxTileInstances[i].GetComponent<SkyBoxColorTint>().SkyboxTex)
                {
                    SkyboxTex[0] = skyboxTileInstances[i].GetComponent<SkyBoxColorTint>().SkyboxTex;
                    SkyboxTexTop[0] = skyboxTileInstances[i].GetComponent<SkyBoxColorTint>().SkyboxTopTex;

                    skyboxMat.SetTexture("_FrontTex", SkyboxTex[0]);
                    skyboxMat.SetTexture("_LeftTex", SkyboxTex[0]);
                    skyboxMat.SetTexture("_RightTex", SkyboxTex[0]);
                    skyboxMat.SetTexture("_UpTex", SkyboxTexTop[0]);
                }

                texCount++;
            }

            if (xPos >= 0.0f && xPos <= offset && SkyboxTex != null && SkyboxTex.Length > 1)
            {
                if (SkyboxTex[1] != skyboxTileInstances[i].GetComponent<SkyBoxColorTint>().SkyboxTex)
                {
                    SkyboxTex[1] = skyboxTileInstances[i].GetComponent<SkyBoxColorTint>().SkyboxTex;
                    SkyboxTexTop[1] = skyboxTileInstances[i].GetComponent<SkyBoxColorTint>().SkyboxTopTex;

                    skyboxMat.SetTexture("_FrontTex2", SkyboxTex[1]);
                    skyboxMat.SetTexture("_LeftTex2", SkyboxTex[1]);
                    skyboxMat.SetTexture("_RightTex2", SkyboxTex[1]);
                    skyboxMat.SetTexture("_UpTex2", SkyboxTexTop[1]);
                }

                lerpVal = xPos;
                texCount++;
            }
        }

        // lerpVal ends as the last matching tile's xPos. With lerpDir -1 the blend is 1 minus its
        // distance over offset, so offset 10 and xPos 7 give 0.3.
        lerpVal = Mathf.Abs(lerpVal) / offset;
        lerpVal = lerpDir == 1 ? lerpVal : (1.0f - lerpVal);

        skyboxMat.SetFloat("_Blend", lerpVal);


        // Once the row passes (shuffle + 2) tiles to the left, the next tile in turn jumps ahead
        // by the whole row's length. With offset 10 and four tiles at 0..30, passing -20 moves
        // tile 0 to 40, then passing -30 moves tile 1 to 50. At most one tile moves per frame.
        if (startPos.x + newPos.x < -(shuffle + 2) * offset)
        {
            skyboxTileInstances[shuffle % skyboxTileInstances.Length].transform.Translate(offset * skyboxTileInstances.Length, 0, 0, Space.Self);
            ++shuffle;
        }
    }

    /// <summary>
    /// Lines the tiles back up from local 0 in array order and restarts the shuffle count; the
    /// row's own position is left to Update.
    /// </summary>
    public void Reset()
    {
        shuffle = 0;

        Vector3 pos = new Vector3();
        for (int i = 0; i < skyboxTileInstances.Length; i++)
        {
            skyboxTileInstances[i].transform.localPosition = pos;
            pos.x += offset;
        }
    }
}
