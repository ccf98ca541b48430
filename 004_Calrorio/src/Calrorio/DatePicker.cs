/*
 * Builds a month calendar from prefab instances: a header row of weekday names and rows of day
 * toggles, laid out from the current culture's first weekday. The selected year, month and day
 * live in three fields. SetDate and the next and previous buttons change them and rebuild the
 * whole grid through SetDateUI, while clicking a day only stores it and writes the short date into
 * the result text. Start wires the button listeners, so the buttons do nothing before it runs.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Calrorio
{
    public class DatePicker : MonoBehaviour
    {
        /// <summary>
        /// Starts on today's date. After a month step the day can briefly exceed the new month's
        /// length until SetDateUI clamps it.
        /// </summary>
        int selectedYear = DateTime.Now.Year;
        int selectedMonth = DateTime.Now.Month;
        int selectedDay = DateTime.Now.Day;

        public Transform mWeekDaysPanel;
        public ToggleGroup mDaysPanel;
        public GameObject mWeekDayItemPrefab;
        public GameObject mWeekPanelPrefab;
        public Toggle mDayItemPrefab;
        /// <summary>
        /// Prefab for the disabled blank cells that pad the first and last week rows.
        /// </summary>
        public Toggle mFaultDayItemPrefab;
        public Button mNextButton;
        public Button mPrevButton;
        public Text mResult;

        public DateTime GetSelectedDate()
        {
            return new DateTime(selectedYear, selectedMonth, selectedDay);
        }

        /// <summary>
        /// A day past the month's end is clamped, so 2023, 2, 31 shows February 28. A month outside
        /// 1 to 12 makes DaysInMonth throw.
        /// </summary>
        public void SetDate(int year, int month, int day)
        {
            selectedMonth = month;
            selectedDay = day;
            selectedYear = year;
            SetDateUI();
        }

        void Start()
        {
            // DayNames always starts at Sunday, whatever the culture's first weekday, so the names
            // are rotated to begin at the culture's first weekday, matching the grid.
            var dayNames = DateTimeFormatInfo.CurrentInfo.DayNames;
            int firstWeekDay = (int)DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek;
            for (int d = 0; d < 7; d++)
            {
                var item = dayNames[(firstWeekDay + d) % 7];
                var weekday = Instantiate(mWeekDayItemPrefab, mWeekDaysPanel);
                var weekdayText = weekday.GetComponentInChildren<Text>();
                weekdayText.text = item;
            }

            SetDateUI();

            // Month stepping wraps at year ends, so December plus one becomes January of the next
            // year.
            mNextButton.onClick.AddListener(() => {
                selectedMonth++;
                if (selectedMonth > 12)
                {
                    selectedMonth = 1; selectedYear++;
                }
                SetDateUI();
            });

            mPrevButton.onClick.AddListener(() => {
                selectedMonth--;
                if (selectedMonth < 1)
                {
                    selectedMonth = 12; selectedYear--;
                }
                SetDateUI();
            });
        }


        private void UpdateResult()
        {
            // The "d" format gives the current culture's short date pattern.
            mResult.text = new DateTime(selectedYear, selectedMonth, selectedDay).ToString("d");
        }

        private void SetDateUI()
        {
            //clear 
            foreach (var item in mDaysPanel.transform)
            {
                // Destroy removes objects only at the end of the frame, so the old rows are still
                // children while the new ones are added.
                if (item is Transform child)
                    Destroy(child.gameObject);
            }

            var firstDayOfWeek = DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek;

            //get date range
            int dayInMonth = DateTime.DaysInMonth(selectedYear, selectedMonth);
            // Clamps a day carried over from a longer month, e.g. the 31st becomes the 30th when
            // moving to April.
            if (selectedDay > dayInMonth)
                selectedDay = dayInMonth;

            //create 
            var dayPanel = Instantiate(mWeekPanelPrefab, mDaysPanel.transform);

            //fill start
            var firstMonthDay = new DateTime(selectedYear, selectedMonth, 1);
            // Blank cells before day 1; none when day 1 falls on the first weekday.
            int fillStart = (int)firstMonthDay.DayOfWeek >= (int)firstDayOfWeek ? (int)firstMonthDay.DayOfWeek - (int)firstDayOfWeek : (int)firstMonthDay.DayOfWeek + 7 - (int)firstDayOfWeek;
            // Example: with Monday as the first weekday and the 1st on a Sunday, fillStart is 0 +
            // 7 - 1 = 6 blank cells.
            for (int i = 1; i <= fillStart; i++)
            {
                var dayToggle = Instantiate(mFaultDayItemPrefab, dayPanel.transform)
                    .GetComponent<Toggle>();
                dayToggle.interactable = false;
            }

            for (int i = 1; i <= dayInMonth; i++)
            {
                var day = new DateTime(selectedYear, selectedMonth, i);
                // Each week after the first starts a new row panel at the culture's first weekday.
                if (day.DayOfWeek == firstDayOfWeek && i > 1)
                {
                    //new row
                    dayPanel = Instantiate(mWeekPanelPrefab, mDaysPanel.transform);
                }


                // All day toggles share one group, so turning one on turns the previous one off.
                var dayToggle = Instantiate(mDayItemPrefab, dayPanel.transform).GetComponent<Toggle>();
                dayToggle.interactable = true;
                dayToggle.group = mDaysPanel;
                // isOn is set before the listener is added, so building the grid does not call
                // UpdateResult once per day. The lambda captures this iteration's own day.
                dayToggle.isOn = i == selectedDay;
                dayToggle.onValueChanged.AddListener((value) => {
                    if (value)
                    {
                        selectedDay = day.Day;
                        UpdateResult();
                    }
                });
                var dayText = dayToggle.GetComponentInChildren<Text>();
                dayText.text = i + "";

            }

            //fill end
            var lastMonthDay = new DateTime(selectedYear, selectedMonth, dayInMonth);
            // fillEnd is one more than the number of blanks needed, hence the loop stops below it.
            // With Sunday first, a last day on Sunday gives 0 - 0 + 7 = 7, so six blanks. A last
            // day on Saturday gives 1, so none.
            int fillEnd = (int)lastMonthDay.DayOfWeek < (int)firstDayOfWeek ? (int)firstDayOfWeek - (int)lastMonthDay.DayOfWeek : (int)firstDayOfWeek - (int)lastMonthDay.DayOfWeek + 7;
            for (int i = 1; i < fillEnd; i++)
            {
                var dayToggle = Instantiate(mFaultDayItemPrefab, dayPanel.transform)
                    .GetComponent<Toggle>();
                dayToggle.interactable = false;
            }

            // Writes the result once more because the day may have been clamped above.
            UpdateResult();
        }
    }
}
