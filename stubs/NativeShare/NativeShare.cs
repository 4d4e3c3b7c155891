// Stand-in for the native share plugin: instead of opening the phone's share sheet it records
// the last text and file shared and prints them.
using UnityEngine;

public static class NativeShare
{
    /// <summary>The body of the last share; null before any.</summary>
    public static string LastText { get; private set; }

    /// <summary>The file path of the last share; null when it had none.</summary>
    public static string LastFilePath { get; private set; }

    /// <summary>How many shares were made.</summary>
    public static int ShareCount { get; private set; }

    public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app")
    {
        LastText = body;
        LastFilePath = filePath;
        ShareCount++;
        Debug.Log("[Share] " + body + " (file: " + filePath + ")");
    }

}
