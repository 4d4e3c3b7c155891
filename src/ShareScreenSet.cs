/*
 * Holds the camera and props for the share image, and exposes the last awakened instance as Inst.
 * SetCharacterArt swaps in models of the current skin. TakeScreenShot renders the camera into a
 * square texture as wide as the screen and returns it.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Playables;

public class ShareScreenSet : MonoBehaviour
{

	public Camera cam;
	public GameObject[] characterArt;
	public Text scoreText;

	void Awake()
	{
		Inst = this;
	}

	public void SetCharacterArt()
    {
		for (int i = 0; i < characterArt.Length; i++)
		{
			Transform parentT = characterArt[i].transform.parent;
			Vector3 localPos = characterArt[i].transform.localPosition;
			Quaternion localRot = characterArt[i].transform.localRotation;
			Destroy(characterArt[i]);
			GameSkin skin = PlayerController.instance.skinInfo[PlayerController.currentSkin];
			// Slot 0 gets the first player's model and controller and every other slot gets the
			// second's; the old object's parent and local pose carry over.
			characterArt[i] = Instantiate(i == 0 ? skin.player1Model : skin.player2Model);
			characterArt[i].transform.SetParent(parentT);
			characterArt[i].transform.localPosition = localPos;
			characterArt[i].transform.localRotation = localRot;
			Animator an = characterArt[i].GetComponent<Animator>();
			// The controller is instantiated so each model gets its own copy; the model prefab
			// must carry an Animator.
			an.runtimeAnimatorController = Instantiate(i == 0 ? skin.playerAnimatorController : skin.playerAnimatorController2);
		}
	}

	public Texture2D TakeScreenShot()
    {
		scoreText.text = PlayerController.instance.score.ToString();

		int resolution = Screen.width;
		cam.rect = new Rect(0, 0, resolution, resolution);
		RenderTexture renderTexture = new RenderTexture(resolution, resolution, 24);
		RenderTexture.active = renderTexture;
		float tempFOV = cam.fieldOfView;
		cam.targetTexture = renderTexture;
		cam.Render();
		cam.targetTexture = null;
		cam.fieldOfView = tempFOV;
		Texture2D screenShot = new Texture2D(resolution, resolution, TextureFormat.RGB24, false);
		// ReadPixels copies from RenderTexture.active, which is still the render texture here; the
		// caller owns the returned texture and must destroy it.
		screenShot.ReadPixels(new Rect(0, 0, resolution, resolution), 0, 0);
		screenShot.Apply();

		Destroy(renderTexture);

		return screenShot;
	}

	public static ShareScreenSet Inst { get; private set; }
}
