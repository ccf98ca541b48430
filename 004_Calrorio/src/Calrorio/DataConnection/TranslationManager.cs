/*
 * A single scene-wide manager holds the current language, and subscribers listen for language
 * changes through EventLangChanged. To translate a key, it first trims the spaces around it. It
 * then looks in the database text table for the current language and, failing that, calls the
 * table's lookup without a language. Next it tries the built-in Translations table for the current
 * language, then for the default language, and finally returns the key unchanged. The spaces that
 * were trimmed are put back around any translation found. Static helpers fall back to the default
 * language, or to the untranslated key, when no manager exists.
 */
using System;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.App.UI;

namespace Calrorio.DataConnection
{
    public class TranslationManager : MonoBehaviour
    {

        public static Translations.Lang defaultLang = Translations.Lang.en;

        public static TranslationManager Instance = null;

        public delegate void Callback();
        public Callback EventLangChanged = null;

        private void Awake()
        {
            // A second manager destroys its whole GameObject, so the first instance stays the one
            // in use.
            if (Instance != null && Instance != this)
            {              
                Destroy(this.gameObject);
                return;
            }
            Instance = this;
        }

        /// <summary>
        /// Every new manager starts in the default language, which is read from the static field
        /// when the manager is created.
        /// </summary>
        public Translations.Lang currentLang = defaultLang;

        public void ChangeLang(string lang)
        {
            Translations.Lang langEnum;
            // The match ignores case, so "EN" and "en" parse alike. A string that matches no
            // language is ignored, and no change event fires.
            if(Enum.TryParse<Translations.Lang>(lang, /*ignore capitalization*/ true, out langEnum)){
                this.ChangeLang(langEnum);
            }
        }

        public void ChangeLang(Translations.Lang lang)
        {
            currentLang = lang;
            // The event fires even when the new language is the same as the current one.
            EventLangChanged?.Invoke();
        }

        public static string _GetTranslation(string textId)
        {
            if (Instance != null)
            {
                return Instance.GetTranslation(textId);
            }
            // Without a manager, the key itself is returned, spaces included.
            return textId;
        }

        private string FormatResult(string result, string leadingSpaces, string trailingSpaces) {
            return leadingSpaces + result + trailingSpaces;
        }

        public string GetTranslation(string textId)
        {
            //avoid any leading and trailing spaces in the textId
            var trimmedTextId = textId.Trim(' ');
            // Example: for "  Hi ", the trimmed id is "Hi", there are 2 leading spaces and 1
            // trailing space, and the result is "  " + translation + " ". Only spaces are trimmed,
            // not tabs or newlines.
            var textIdLeadingSpaces = textId.Length - textId.TrimStart(' ').Length;
            var textIdTrailingSpaces = textId.Length - textId.TrimEnd(' ').Length;
            var leadingSpaces = textId.Substring(0, textIdLeadingSpaces);
            var trailingSpaces = textId.Substring(textId.Length - textIdTrailingSpaces, textIdTrailingSpaces);

            //firstly try to find translation in db
            var textTable = DatabaseTables.textTable;

            var uiText = textTable.GetById(trimmedTextId, currentLang);

            if (uiText == null) {
                // When there is no entry for the current language, the table is asked again
                // without a language argument.
                uiText = textTable.GetById(trimmedTextId);
            }

            if (uiText != null) {
                // Database values store line breaks as the two characters backslash and n, and
                // these are turned into real newlines here.
                var text = uiText.value.Replace("\\n", "\n");
                return FormatResult(text, leadingSpaces, trailingSpaces);
            }

            //if didn't find translation go to translation file
            if (Translations.translations.ContainsKey(trimmedTextId))
            {
                // An empty string in the built-in table counts as a missing translation, so the
                // lookup falls through to the default language.
                if (Translations.translations[trimmedTextId].ContainsKey(currentLang) && Translations.translations[trimmedTextId][currentLang] != "")
                {
                    return FormatResult(Translations.translations[trimmedTextId][currentLang], leadingSpaces, trailingSpaces);
                }
                else if (Translations.translations[trimmedTextId].ContainsKey(defaultLang) && Translations.translations[trimmedTextId][defaultLang] != "")  // use default language if text doesn't contain our specified language translation
                {
                    return FormatResult(Translations.translations[trimmedTextId][defaultLang], leadingSpaces, trailingSpaces);
                }
            }

            //or just return whatever we passed in
            return textId;
        }

        public static void UpdateCoreStrings() {

            // Only the error types handled in the switch are added to the new dictionary. Any
            // other key in errorStrings is dropped when the dictionary is replaced below.
            Dictionary<FlashCardInfo.ErrorType, string> newStrings = new Dictionary<FlashCardInfo.ErrorType, string>();

            foreach (var errorString in FlashCardInfo.errorStrings)
            {
                switch (errorString.Key)
                {
                    case FlashCardInfo.ErrorType.Unknown:
                        newStrings[errorString.Key] = _GetTranslation("unknown_error_please_try_again");
                        break;
                    case FlashCardInfo.ErrorType.NetworkError:
                        newStrings[errorString.Key] = _GetTranslation("network_error_please_try_again");
                        break;
                    case FlashCardInfo.ErrorType.NoResponse:
                        newStrings[errorString.Key] = _GetTranslation("no_server_response_error_please_try_again");
                        break;
                    case FlashCardInfo.ErrorType.NoSpeech:
                        newStrings[errorString.Key] = _GetTranslation("no_speech_was_recorded_please_try_again");
                        break;
                    case FlashCardInfo.ErrorType.Incomplete:
                        newStrings[errorString.Key] = _GetTranslation("the_recording_was_incomplete_please_try_again");
                        break;
                    case FlashCardInfo.ErrorType.FreeSpeech:
                        newStrings[errorString.Key] = _GetTranslation("please_try_again_with_the_specified_words");
                        break;
                    default:
                        break;
                }
            }

            // The whole dictionary is replaced rather than edited, so the current language must be
            // set before this runs.
            FlashCardInfo.errorStrings = newStrings;

        }

        /// <summary>
        /// Logs one tab-separated row per built-in key with three quoted columns: the key, its
        /// built-in English text or "", and its English text in the database or "---".
        /// </summary>
        public static void DebugTexts()
        {
            string text = "";
            foreach (var translatedText in Translations.translations)
            {
                text += "\"" + translatedText.Key + "\"";
                text += "\t";
                if (translatedText.Value.ContainsKey(Translations.Lang.en))
                {
                    // Newlines are escaped so that each key stays on one log row.
                    text += "\"" + translatedText.Value[Translations.Lang.en].Replace("\n", "\\n") + "\"";
                }
                else
                {
                    text += "\"\"";
                }
                text += "\t";
                var dbValue = DatabaseTables.textTable.GetById(translatedText.Key, Translations.Lang.en);
                if (dbValue != null)
                {
                    text += "\"" + dbValue.value.Replace("\n", "\\n") + "\"";
                } else
                {
                    text += "\"---\"";
                }
                text += "\t";
                text += "\n";
            }

            text = "Localization:\n" + text;
            Debug.Log(text);
        }

        public static Translations.Lang GetLang() {
            if (Instance != null)
            {
                return Instance.currentLang;
            }
            // Without a manager, the default language is reported.
            return defaultLang;
        }
    }

    /// <summary>
    /// Lets a text key be translated as "key"._GetTranslation().
    /// </summary>
    public static class TranslationExtensions
    {
        public static string _GetTranslation(this string textId)
        {
            return TranslationManager._GetTranslation(textId);
        }
    }
}
