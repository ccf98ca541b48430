/*
 * Chooses which reading test form to load and where the test screen's back and skip buttons lead.
 * _SelectProperTestForm reads the active user. For a child, it checks the stored ability, or else
 * the age, against a step table from config data using SelectByStep. It writes the chosen id into
 * the static FormManager.formId, which FormManager reads when the test starts. It also sets
 * FormManager's back and skip/quit screen names, so it has to run before the test screen is used.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using UnityEngine;

namespace Calrorio.Lexile
{
    public class DetermineProperForm : MonoBehaviour
    {

        /// <summary>
        /// Form ids in order from the default upward: index 0 is used when nothing matches, and
        /// exceeding step i of a config table selects index i + 1.
        /// </summary>
        public static readonly string[] formIds = { "L2774", "L2777", "L2780", "L2801" };

        public static void _SelectProperTestForm(bool isOnboarding = false)
        {
            string selectedForm = formIds[0];
            User user = DatabaseTables.userProvider.GetActiveUser();

            if (user != null)
            {
                if (user is Child child)
                {
                    if (child.ability.HasValue)
                    {
                        // Ability takes priority over age, so a child who already has a test
                        // result is placed by that result.
                        selectedForm = SelectByStep(child.ability.Value, DatabaseTables.configDataTable.GetIntArray("lexile_score_to_form_steps"));
                    }
                    else
                    {
                        // A child with no age is treated as age 0, which exceeds no positive step
                        // and so gets the first form.
                        selectedForm = SelectByStep(child.age.HasValue ? child.age.Value : 0, DatabaseTables.configDataTable.GetIntArray("age_to_form_steps"));
                    }
                }
            }

            FormManager.formId = selectedForm;

            if (isOnboarding)
            {
                FormManager.backScreen = "TopicPickerReg";
                FormManager.skipOrQuitScreen = "Library";
            }
            else
            {
                FormManager.backScreen = "Dashboard";
                FormManager.skipOrQuitScreen = "Dashboard";
            }
        }

        public void SelectProperTestForm()
        {
            _SelectProperTestForm(false);
        }

        /// <summary>
        /// Each step that value is strictly greater than moves the result to the form after that
        /// step's index. With steps {300, 600, 900} and value 650, the first two pass and the third
        /// fails, so the result is formIds[2]. A value equal to a step does not pass it. Steps past
        /// the third are ignored because only four forms exist.
        /// </summary>
        private static string SelectByStep(int value, int[] steps)
        {
            string selectedForm = formIds[0];

            for (int i = 0; i < steps.Length; i++)
            {
                if (value > steps[i])
                {
                    // out of array boundaries
                    if (i + 1 >= formIds.Length)
                    {
                        break;
                    }

                    selectedForm = formIds[i + 1];
                }
            }

            return selectedForm;
        }

    }
}
