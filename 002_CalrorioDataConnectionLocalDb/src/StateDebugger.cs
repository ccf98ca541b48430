/*
 * Logs a database state's history into a Text component on the same object: the current state is
 * written once, then each change event appends the new state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.LocalDb
{
    public class StateDebugger : MonoBehaviour
    {
        Text text;
        void Awake()
        {
            this.text = GetComponent<Text>();
        }

        public void AttachState(string name, DatabaseState state)
        {
            // Without a Text component, nothing is shown and no handler is subscribed.
            if (text != null)
            {
                text.text = name + ": " + state.mState.ToString();
                state.UpdatedEvent += DataChanged;
            }
        }

        public void DataChanged(DatabaseState.State state, DatabaseState.State oldValue)
        {
            if (text != null)
            {
                // Appends rather than replaces, so the label reads like "name: A -> B -> C".
                text.text += " -> " + state.ToString();
            }
        }
    }

}
