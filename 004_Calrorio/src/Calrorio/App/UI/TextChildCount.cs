/*
 * On each enable, writes the number of children returned by userProvider.GetMyChildren() followed
 * by a translated "child" or "children" word. For example 0 gives "0 child", 1 gives "1 child" and
 * 3 gives "3 children". Any exception is logged and leaves the existing text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using System.Linq;

namespace Calrorio.App.UI
{
    [RequireComponent(typeof(Text))]
    public class TextChildCount : MonoBehaviour
    {
        private Text mText;

        void OnEnable()
        {
            mText = this.GetComponent<Text>();

            if (mText == null)
            {
                return;
            }

            try
            {
                int count = DatabaseTables.userProvider.GetMyChildren().ToList().Count;

                // The text is assigned only after the whole string, including both translation
                // calls, has been built.
                mText.text = count.ToString() + ((count > 1)? " " + TranslationManager._GetTranslation("children") : " "  + TranslationManager._GetTranslation("child"));
            }
            catch
            {
                Debug.Log("Can't set child count!");
                return;
            }
        }
    }
}
