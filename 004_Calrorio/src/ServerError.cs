using UnityEngine;
using UnityEngine.UI;

// Placed on a UI Text object. Optionally overrides the value in the UI with a remotely provided error code, for display purposes.
public class ServerError : MonoBehaviour
{
    // Configured in scene as the UI Text field where errors are supposed to be displayed
    public Text ErrorText;

    // Denotes the various errors that can occur in the app, configured in the scene
    public enum ErrorType
    {
        /// <summary>
        /// thisErrorType starts as the first member, so LoginCode objects match before any Set
        /// call.
        /// </summary>
        LoginCode,
        Login,
        RegistrationAdult,
        RegistrationChild,
        ResetPassword
    }

    // The error to handle in the scene, configured in the scene from the ErrorType enum
    public ErrorType displayedErrorType;
    // When an error occurs of type displayedErrorType, thisErrorType is set using Server.SetError
    private static ServerError.ErrorType thisErrorType;
    // Holds the current error to display
    private static string thisError = "";

    // Provides the thisError error back to the UI ErrorText object to display if objects are of type displayedErrorType
    public void SetErrorText()
    {
        // If the error is meant for this object, instruct it to display the error
        if (thisErrorType == displayedErrorType)
        {
            ErrorText.enabled = true;
            ErrorText.text = Get();
            // Cleared after display, so a later SetErrorText call for the same type shows an empty
            // string.
            thisError = "";
        }
    }

    // Called by the scene to hide the error UI component after time has lapsed
    public void ClearErrorText()
    {
        // Clears the first Text found on this object or its children, which may not be ErrorText.
        GetComponentInChildren<Text>().text = "";
    }
    // Called by various parts of the app wishing to display an error when an error code from the server is provided
    public static void Set(string errorCode, ErrorType errorType)
    {
        // Overriden error code
        thisError = errorCode;

        // Track error type
        thisErrorType = errorType;

        // Find all objects labelled with this script
        ServerError[] errorDisplays = FindObjectsOfType<ServerError>();

        // Instruct objects to set the thisError text depending upon their assigned displayedErrorType
        foreach (var item in errorDisplays)
        {
            if (item.GetComponent<ServerError>().displayedErrorType == thisErrorType)
                item.GetComponent<ServerError>().SetErrorText();
        }
    }

    // Exposes error code
    public static string Get()
    {
        return thisError;
    }
}
