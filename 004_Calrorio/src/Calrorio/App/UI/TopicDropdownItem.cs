/*
 * Handles the selection of one topic entry. It copies the entry's label into the object named
 * "TopicSelectorText", or a translated default for the "all" entry. It then stores this object's
 * StringPresenter value in Search.searchTopic and raises SearchTopicDropdown.selectedTopic, which
 * closes the dropdown and submits if the topic changed.
 */
using UnityEngine;
using UnityEngine.UI;
using Calrorio.DataConnection;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
    public class TopicDropdownItem : MonoBehaviour
    {
        public void OnSelect()
        {
            if (GetComponent<Text>().text != TranslationManager._GetTranslation("all"))
            {
                GameObject.Find("TopicSelectorText").GetComponent<Text>().text = GetComponent<Text>().text;
            }
            else
            {
                GameObject.Find("TopicSelectorText").GetComponent<Text>().text = TranslationManager._GetTranslation("topic_selector_dropdown_default_value");
            }

            // Without a StringPresenter the topic becomes null. It must be set before the event
            // below, because OnSelectSubmit compares it with the last submitted topic.
            Search.searchTopic = GetComponent<StringPresenter>()?.GetPropertyValue<string>();
            SearchTopicDropdown.selectedTopic.Invoke();
        }
    }
}
