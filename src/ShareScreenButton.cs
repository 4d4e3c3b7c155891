/*
 * Shares a screenshot of the score, with text, through NativeShare. ShareScreenSet renders the
 * image, which is saved as a PNG under persistent data. A coroutine then waits for that file
 * before handing its path and the text to the share call.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

public class ShareScreenButton : MonoBehaviour
{
    [TextArea]
    public string screenshotText;

    public string appStoreId;

    private string screenshotName = "screenshot.png";
    private string screenShotPath;
    private string text;


    public void ShareScreenshot()
    {
        screenShotPath = Application.persistentDataPath + "/" + screenshotName;

        // share to social media
        text = string.Format(screenshotText, PlayerController.instance.score);
        text += " http://play.google.com/store/apps/details?id=" + Application.identifier;

        if (File.Exists(screenShotPath))
        {
            File.Delete(screenShotPath);
        }

        Texture2D screenShot = ShareScreenSet.Inst.TakeScreenShot();
        byte[] fileBytes = screenShot.EncodeToPNG();
        // The texture is only needed for its PNG bytes, so it is destroyed before the file is
        // written.
        Destroy(screenShot);
        File.WriteAllBytes(screenShotPath, fileBytes);

        StartCoroutine(DelayedShare(screenShotPath, text));

        // The analytics event and the share reward fire as soon as sharing starts, not when the
        // share completes.
        Analytics.CustomEvent("ShareButton_Pressed_Success");

        EndOfRound.instance.GiveShareReward();
    }

    /// <summary>
    /// Only the exact string "true" counts as granted. The path and text come from an earlier
    /// ShareScreenshot call.
    /// </summary>
    void PermissionCallback(string permissionWasGranted)
    {
        Debug.Log("Callback.permissionWasGranted = " + permissionWasGranted);
        if (permissionWasGranted == "true")
        {
            if (File.Exists(screenShotPath))
            {
                File.Delete(screenShotPath);
            }

            Texture2D screenShot = ShareScreenSet.Inst.TakeScreenShot();
            byte[] fileBytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            File.WriteAllBytes(screenShotPath, fileBytes);

            StartCoroutine(DelayedShare(screenShotPath, text));
            Analytics.CustomEvent("ShareButton_Pressed_Success");
        }
        else
        {
            UIPopup.DisplayTextSingleButton("Please enable camera permissions and try again!", "Okay", null);
            Analytics.CustomEvent("ShareButton_Pressed_Permission_Fail");
        }

    }

    IEnumerator DelayedShare(string screenShotPath, string text)
    {
        // Polls every 0.05 s of real time, so it keeps running when timeScale is 0.
        while (!File.Exists(screenShotPath))
        {
            yield return new WaitForSecondsRealtime(0.05f);
        }

        NativeShare.Share(text, screenShotPath);
    }
}
