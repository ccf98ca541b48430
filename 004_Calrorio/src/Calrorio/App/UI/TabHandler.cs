/*
 * Keeps a list of toggles and a list of tab objects in step, so the toggle and tab at the current
 * index are the ones switched on. Awake sets mCanToggleOff to false on each toggle, subscribes to
 * their changes, and shows mTabIndex. A toggle turning on calls ShowTab with its index, and
 * OnEnable returns to tab 0 when mResetOnEnable is set. ShowTab raises mOnShowTab first, then
 * clamps the index and applies it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Calrorio.App.UI
{
    public class TabHandler : MonoBehaviour
    {
        public List<CalrorioToggle> mToggles = new List<CalrorioToggle>();
        public List<GameObject> mTabs = new List<GameObject>();
        public int mTabIndex;

        public bool mResetOnEnable = true;

        public UnityEvent<int> mOnShowTab;

        void Awake()
        {
            for (int i = 0; i < mToggles.Count; i++)
            {
                if (mToggles[i] == null) continue;
                mToggles[i].mCanToggleOff = false;
                mToggles[i].EventValueChanged += OnToggleClicked;
                if (i == mTabIndex)
                {
                    mToggles[i].SetValue(true, false);
                }
            }

            for (int i = 0; i < mTabs.Count; i++)
            {
                if (mTabs[i] == null) continue;
                mTabs[i].SetActive(i == mTabIndex);
            }
        }

        void OnEnable()
        {
            if (mResetOnEnable)
            {
                ShowTab(0);
            }
        }

        private void OnToggleClicked(CalrorioToggle aToggle, bool aValue)
        {
            // Only turn-on events from listed toggles switch tabs; the old toggle's turn-off event
            // is ignored.
            if (!mToggles.Contains(aToggle) || !aValue) { return; }
            int index = mToggles.IndexOf(aToggle);
            ShowTab(index);
        }

        public void ShowTab(int aIndex)
        {
            // Listeners get the index before clamping or fallback. For example, ShowTab(7) with
            // three tabs reports 7 but shows tab 2.
            mOnShowTab?.Invoke(aIndex);

            // With an empty mTabs the range is 0 to -1, which yields -1, and the indexer below
            // throws.
            aIndex = Mathf.Clamp(aIndex, 0, mTabs.Count - 1);

            // An empty tab slot falls back to tab 0.
            if (mTabs[aIndex] == null)
            {
                aIndex = 0;
            }

            // When the target is already current, nothing is re-synced. OnEnable's ShowTab(0) does
            // nothing while tab 0 is showing.
            if (aIndex == mTabIndex) return;

            mTabIndex = aIndex;


            for (int i = 0; i < mToggles.Count; i++)
            {
                if (mToggles[i] == null) continue;
                // Only items whose state differs are changed; the toggle the user just turned on
                // already matches and is skipped.
                if (mToggles[i].Value != (i == mTabIndex))
                {
                    mToggles[i].SetValue(i == mTabIndex, true);
                }
            }

            for (int i = 0; i < mTabs.Count; i++)
            {
                if (mTabs[i] == null) continue;
                if (mTabs[i].activeSelf != (i == mTabIndex))
                {
                    mTabs[i].SetActive(i == mTabIndex);
                }
            }
        }
    }
}
