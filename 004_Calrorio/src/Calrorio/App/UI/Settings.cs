/*
 * Binds the settings screen toggles to BookSettings and the settings database, and shows disk
 * storage figures. Start hooks SetStorage to the manage-storage screen's EventHide, then binds
 * each toggle through SetBinding. Each toggle is set from the stored value, user changes are
 * written back through a callback, and the returned action joins the matching BookSettings change
 * event so outside changes update the toggle. Storage figures are refreshed on Start, on every
 * enable, and whenever the manage screen starts hiding.
 */
using UnityEngine;
using UnityEngine.UI;

using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
    public class Settings : MonoBehaviour
    {
        public Slider SpaceSlider;

        public CalrorioToggle AutoNarrationToogle;
        public CalrorioToggle TextHighlightToogle;
        public CalrorioToggle ResumeReadingToogle;
        public CalrorioToggle UISoundsToogle;
        public CalrorioToggle PageTurnToggle;

        public string manageScreenName;
        public Text totalStorageText;
        public Text freeStorageText;

        void Start()
        {
            PresenterScreen manageScreen = PresenterNavigator.GetPresenterScreen(manageScreenName);
            if (manageScreen != null)
            {
                AnimatedScreen animatedScreen = manageScreen.GetComponent<AnimatedScreen>();
                if (animatedScreen != null)
                {
                    // EventHide fires as the hide begins, before that screen is deactivated, so
                    // the storage figures update as soon as it starts closing.
                    animatedScreen.EventHide.AddListener(SetStorage);
                }
            }
            SetStorage();

            BookSettings.OnEnableNarration += SetBinding(
                AutoNarrationToogle,
                BookSettings.Narration,
                (value) => { BookSettings.Narration = value; }
            );

            BookSettings.OnEnabaleHighlight += SetBinding(
                TextHighlightToogle,
                BookSettings.TextHighlight,
                (value) => { BookSettings.TextHighlight = value; }
            );

            // A second narration handler keeps the highlight toggle clickable only while narration
            // is on.
            BookSettings.OnEnableNarration += (value) =>
            {
                if (TextHighlightToogle != null)
                {
                    TextHighlightToogle.Interactable = value;
                }
            };

            // Applies the same rule to the narration value at start.
            if (TextHighlightToogle != null)
            {
                TextHighlightToogle.Interactable = BookSettings.Narration;
            }

            BookSettings.OnChangeResumeReading += SetBinding(
                ResumeReadingToogle,
                BookSettings.ResumeReading,
                (value) => { BookSettings.ResumeReading = value; }
            );

            BookSettings.OnChangeTurnPage += SetBinding(
                PageTurnToggle,
                BookSettings.TurnPage,
                (value) => { BookSettings.TurnPage = value; }
            );

            // The UI sounds toggle is bound twice. The first binding writes the database value and
            // the second sets Main.Instance.SoundsEnabled, so one user change runs both callbacks.
            // Neither returned action is subscribed to any event.
            SetBinding(
                UISoundsToogle,
                DatabaseTables.settingsDatabase.UiSounds,
                (value) => { DatabaseTables.settingsDatabase.UiSounds = value; }
            );

            SetBinding(
                UISoundsToogle,
                DatabaseTables.settingsDatabase.UiSounds,
                (value) => { Main.Instance.SoundsEnabled = value; }
            );
        }

        void OnEnable()
        {
            SetStorage();
        }

        /// <summary>
        /// Opens the screen named in manageScreenName. Its EventHide, hooked in Start, refreshes
        /// the figures on return.
        /// </summary>
        public void ManageSotrage()
        {
            PresenterNavigator._OpenScreen(manageScreenName);
        }

        private void SetStorage()
        {
            int totalSpace, busySpace;
            // The log and the labels treat these ints as megabytes.
            totalSpace = CalrorioDiskUtilsOSX.CheckTotalSpace();
            busySpace = CalrorioDiskUtilsOSX.CheckBusySpace();

            DatabaseMessageHandler.LogDebug(string.Format("\nSpaceAvailable : {0} MB / {1} MB\n", busySpace, totalSpace));

            if (totalStorageText != null)
            {
                // The N0 format adds group separators and no decimals, for example 128000 shows as
                // "128,000 MB" in an English culture.
                totalStorageText.text = string.Format("{0:N0} MB", totalSpace);
            }

            if (freeStorageText != null)
            {
                // Free space comes from its own query, not from total minus busy.
                freeStorageText.text = string.Format("{0:N0} MB", CalrorioDiskUtilsOSX.CheckAvailableSpace());
            }

            if (SpaceSlider != null)
            {
                // The fill is the busy share of the total, for example 32000 / 128000 = 0.25. With
                // a total of 0 the float division gives NaN or infinity.
                SpaceSlider.value = (float)busySpace / (float)totalSpace;
            }
        }

        /// <summary>
        /// Sets the toggle to startValue and forwards later toggle changes to setCallback. It
        /// returns an action that pushes an outside value into the same toggle. With a null toggle
        /// nothing is wired and the returned action does nothing.
        /// </summary>
        private System.Action<bool> SetBinding(CalrorioToggle calrorioToogle, bool startValue, System.Action<bool> setCallback)
        {
            if (calrorioToogle != null)
            {
                calrorioToogle.SetValue(startValue, true);
                calrorioToogle.EventValueChanged += (toogle, value) => { setCallback(value); };
            }

            return (value) =>
            {
                if (calrorioToogle != null)
                {
                    calrorioToogle.SetValue(value, true);
                }
            };
        }
    }
}
