using System;
using UnityEngine;
using UnityEngine.Networking;

// Placed on UI Button object
public class SendEmail : MonoBehaviour
{
    // Configured in scene and generated here
    public string mAddress = "support@app-support.example";
    /// <summary>
    /// mSubject is URL-escaped before being appended to the mailto link.
    /// </summary>
    public string mSubject = "";

    // Opens a mailto: action referencing mAddress and mSubject
    public void Open()
    {
        Application.OpenURL(
        "mailto:" + mAddress +
         "?subject=" + EscapeURL(mSubject));
    }

    // Formats string into a URL type
    private string EscapeURL(string url)
    {
        // EscapeURL encodes spaces as '+'. Replacing '+' with "%20" keeps mail clients from
        // showing literal plus signs.
        return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
    }
}
