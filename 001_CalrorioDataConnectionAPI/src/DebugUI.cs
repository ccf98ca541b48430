/*
 * Shows text in the InputField of the registered object and always writes it to the Unity log.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour
{
    private static DebugUI Instatnce;
    InputField inputField;
    void Start()
    {
        inputField = GetComponent<InputField>();
        if (inputField != null)
        {
            // Only an object that has an InputField registers.
            Instatnce = this;
        }
    }
    public static void SetText(string text)
    {
        if (Instatnce != null && Instatnce.inputField != null)
        {
            Instatnce.inputField.text = text;
        }
        Debug.Log(text);
    }
}
