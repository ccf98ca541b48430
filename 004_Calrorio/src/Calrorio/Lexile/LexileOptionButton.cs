/*
 * Wraps one answer option for FormManager, exposing its label text and toggle state. It recolours
 * the label whenever the toggle changes and clears the toggle each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.Lexile
{

    public class LexileOptionButton : MonoBehaviour
    {
        [SerializeField] Color selectedFontColor;

        [SerializeField] Color unselectedFontColor;

        [SerializeField] Toggle toggle;

        [SerializeField] Text textUI;

        public string text
        {
            get
            {
                return textUI.text;
            }
            set
            {
                textUI.text = value;
            }
        }

        public bool isOn
        {
            get
            {
                return toggle.isOn;
            }
        }


        void Start()
        {
            toggle.onValueChanged.AddListener(delegate (bool mbool)
            {
                textUI.color = toggle.isOn ? selectedFontColor : unselectedFontColor;
            });
        }
        /// <summary>
        /// Clearing on enable keeps a choice from a previous visit from showing when the test
        /// screen reopens.
        /// </summary>
        void OnEnable()
        {
            toggle.isOn = false;
        }
    }
}
