/*
 * Fills a Dropdown on Awake with generated options chosen by type; for BirthYear these are a
 * translated not-selected entry followed by years. The options list is replaced outright, and a
 * DropdownPresenter on the same object is refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using Calrorio.DataConnection;
using Calrorio.DataConnection.Presenter;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class DropdownDynamicValues : MonoBehaviour
    {
        public enum ValueType
        {
            BirthYear
        }

        private DropdownPresenter dropdownPresenter;

        public ValueType type;

        private void Awake()
        {
            Dropdown dropdown = GetComponent<Dropdown>();

            // Without a Dropdown, nothing is built and no presenter is looked up.
            if (dropdown == null)
                return;

            dropdownPresenter = GetComponent<DropdownPresenter>();

            switch (type)
            {
                case ValueType.BirthYear:
                    {
                        ApplyDateValues(dropdown);
                    }
                    break;
            }
        }

        void ApplyValues(Dropdown dropdown, List<string> values)
        {
            dropdown.options.Clear();

            foreach (string value in values)
                dropdown.options.Add(new Dropdown.OptionData(value));
        }

        void ApplyDateValues(Dropdown dropdown)
        {
            List<string> values = new List<string>();

            values.Add(TranslationManager._GetTranslation("not_selected_text"));

            // Years run from the current year minus 3 down to the current year minus 18 inclusive,
            // which gives 16 entries, newest first, after the not-selected entry at index 0.
            int year = DateTime.Now.Year - 3;

            do
            {
                values.Add(year.ToString());
            }
            while (--year >= (DateTime.Now.Year - 18));

            ApplyValues(dropdown, values);

            if (dropdownPresenter != null)
                dropdownPresenter.UIRefresh();
        }
    }
}
