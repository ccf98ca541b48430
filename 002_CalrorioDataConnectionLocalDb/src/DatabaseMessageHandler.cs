/*
 * A Unity component kept as one static instance that mirrors log text into a UI Text and also
 * writes it to the Unity console. The static methods work without an instance and then only log to
 * the console.
 */
using Calrorio.DataConnection.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.LocalDb
{
    public class DatabaseMessageHandler : MonoBehaviour
    {
        public static DatabaseMessageHandler Instance;
        public Text messageBox;

        private void Awake()
        {
            // A second copy destroys its own GameObject and leaves Instance pointing at the first
            // one.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }


            messageBox = GetComponent<Text>();
        }


        /// <summary>
        /// The console line is prefixed with the error code, while the on-screen text shows only
        /// the message.
        /// </summary>
        public static void LogWarning(string logMessage , ErrorCode errorCode)
        {
            if (Instance != null)
            {
                Instance.messageBox.text += "\n" + logMessage;
            }
            Debug.LogWarning(errorCode + " : " + logMessage);
        }

        public static void LogDebug(string logMessage)
        {
            if (Instance != null)
            {
                Instance.messageBox.text += "\n" + logMessage;
            }

            // Debug messages go to the console at warning level.
            Debug.LogWarning(logMessage);
        }

        public static void LogError(string logMessage, ErrorCode errorCode)
        {
            if (Instance != null)
            {
                Instance.messageBox.text += "\n" + logMessage;
            }
            // Only the message reaches the console here; the error code is not logged.
            Debug.LogError( logMessage);
        }

        public static void LogWarning(string logMessage)
        {
            if (Instance != null)
            {
                Instance.messageBox.text += "\n" + logMessage;
            }
            Debug.LogWarning(logMessage);
        }
    }
}
