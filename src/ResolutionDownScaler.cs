/*
 * Lowers the full-screen resolution to three quarters of the width, with a floor of 720, while
 * keeping the aspect ratio. This happens only on the first Start of any instance in a run.
 */
using UnityEngine;


public class ResolutionDownScaler : MonoBehaviour 
{
	static bool init = false;

	void Start()
	{
        if (init == false)
        {            
			float ratio = (float)Screen.height / Screen.width;
			int width = (int) Mathf.Max(720, Screen.width * 0.75f);
			Screen.SetResolution(width, (int)(width * ratio), true, 60);
        }
		init = true;

    }
}
