/*
 * Keeps the library's level filter in the static selectedLevel, shared by every LibraryLevels
 * instance, and opens and closes the level dropdown. OnShowLibrary resets the filter when the
 * active user differs from the last one seen, or is seen for the first time. Adults, teachers and
 * no user get an empty filter, while a child gets a level derived from ability. latestUser and
 * levelInited hold this memory, with "NULL" as the key for no user.
 */
using System.Collections.Generic;
using UnityEngine;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.App.UI.Screens;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class LibraryLevels : MonoBehaviour
    {
        public GameObject selectorDropdown;
        [HideInInspector]
        public static string selectedLevel = "";
        private static Dictionary<string, bool> levelInited = new Dictionary<string, bool>();
        private static string latestUser = "NULL";

        public void SelectorOpen()
        {
            if (selectorDropdown == null)
                return;
            selectorDropdown.SetActive(true);
        }

        public void SelectorClose()
        {
            if (selectorDropdown == null)
                return;
            selectorDropdown.SetActive(false);
        }

        public void OnEnable()
        {
            // Each time the component is enabled, the dropdown starts closed.
            SelectorClose();
        }

        public void SelectLevel(StringPresenter stringPresenter)
        {
            if (stringPresenter == null)
                return;
            // The chosen level is kept, and the Library screen opens with it in place.
            selectedLevel = stringPresenter.GetPropertyValue<string>();
            PresenterNavigator._OpenScreen("Library");
        }

        public static void SelectChildLevelForced()
        {
            // Does nothing unless the active user is a Child.
            if (DatabaseTables.userProvider.GetActiveUser() is Child child)
            {
                selectedLevel = SelectChildLevelForced(child);
            }
        }

        static private string SelectChildLevelForced(Child child)
        {
            // Ability and lexileTestDate map to a level number. Its text must match a term title
            // in the taxonomy named by the level_taxonomy_id config entry.
            string selectedLevelTitle = Query.ConvertAbilityToLevel(child.ability, child.lexileTestDate).ToString();

            ConfigData configData = DatabaseTables.configDataTable.SelectItem(c => c.key == "level_taxonomy_id", lang: TranslationManager.GetLang());
            // Without that config entry, the filter is cleared and empty is returned. When no term
            // matches, the result is also empty.
            if (configData == null || configData.key == null || configData.key == "")
            {
                selectedLevel = "";
                return "";
            }

            return DatabaseTables.termTable.SelectItem(t => t.taxonomyId == configData.value && t.title == selectedLevelTitle, lang: TranslationManager.GetLang())?.id ?? "";
        }

        public void OnShowLibrary(PresenterScreen.BeforeLoadState beforeLoadState)
        {
            Calrorio.DataConnection.Model.User user = DatabaseTables.userProvider.GetActiveUser();

            if (user == null)
            {
                // The filter resets only on a change of user or on a first visit. A level picked
                // with SelectLevel therefore survives reopening the library for the same user.
                if (latestUser != "NULL" || !levelInited.ContainsKey("NULL"))
                {
                    selectedLevel = "";
                    if (!levelInited.ContainsKey("NULL"))
                    {
                        levelInited.Add("NULL", true);
                    }
                }
                latestUser = "NULL";
            }
            else if (user is Adult || user is Teacher)
            {
                if (latestUser != user.id || !levelInited.ContainsKey(user.id))
                {
                    selectedLevel = "";
                    if (!levelInited.ContainsKey(user.id))
                    {
                        levelInited.Add(user.id, true);
                    }
                }
                latestUser = user.id;
            }
            else if (user is Child child)
            {
                // Example: child A, then adult B, then child A again. On the return latestUser is
                // B's id, so A's level is recomputed even though levelInited already holds A.
                if (latestUser != user.id || !levelInited.ContainsKey(user.id))
                {
                    selectedLevel = SelectChildLevelForced(child);
                    if (!levelInited.ContainsKey(user.id))
                    {
                        levelInited.Add(user.id, true);
                    }
                }
                latestUser = user.id;
            }
        }
    }
}
