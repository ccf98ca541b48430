/*
 * Runs the reading test screen. It loads a form's questions from a CSV resource, shows them one at
 * a time in one of three layouts, and counts correct answers. It then fetches a score over the web
 * and shows the resulting level. The start button calls ReadCsv(formId) and LoadNextItemToUI; the
 * next button calls NextQuestion, which either opens the skip confirmation or advances, and
 * SkipConfirm.closedEvent also advances. After the last question, POSTAuthToken starts;
 * WebProvider.authenticated then calls PostResults and WebProvider.scored calls ReceiveResults.
 * formId, backScreen and skipOrQuitScreen are static and are set beforehand by
 * DetermineProperForm.
 */
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Presenter.CustomScripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Calrorio.Lexile
{
    public class FormManager : MonoBehaviour
    {
        [SerializeField] GameObject welcomeUI;

        [SerializeField] GameObject questionUI;

        [SerializeField] GameObject wellDoneUI;

        [SerializeField] Button startTestButton;

        /// <summary>
        /// The picture, sentence and native containers are the three question layouts.
        /// ChangeContainer keeps exactly one of them visible through activeContainer.
        /// </summary>
        [SerializeField] GameObject pictureContainer;

        [SerializeField] GameObject sentContainer;

        [SerializeField] GameObject nativeContainer;

        [SerializeField] ToggleGroup toggleGroup;

        [SerializeField] LexileOptionButton aButton;

        [SerializeField] LexileOptionButton bButton;

        [SerializeField] LexileOptionButton cButton;

        [SerializeField] LexileOptionButton dButton;

        [SerializeField] Button nextButton;

        [SerializeField] Text progressText;

        public Image mProgressFill;

        GameObject activeContainer;

        [SerializeField] Text headerText;

        [SerializeField] Text resultText;

        [SerializeField] Button goToLibraryButton;

        [SerializeField] Color selectedColor;

        [SerializeField] Color unselectedColor;

        [SerializeField] Color selectedFontColor;

        [SerializeField] Color unselectedFontColor;

        /// <summary>
        /// Picture textures keyed by zero-based question index. ReadCsv fills it, ChangeContainer
        /// reads it, and it is cleared whenever a test starts.
        /// </summary>
        Dictionary<int, Texture2D> textures = new Dictionary<int, Texture2D>();
        /// <summary>
        /// Index of the question on screen. -1 means none is loaded yet, so the next
        /// LoadNextItemToUI moves to 0 without scoring anything.
        /// </summary>
        int itemIndex = -1;
        public static string formId;
        QAFormPrototype formPrototype;
        /// <summary>
        /// For each container, its direct children keyed by GameObject name. ChangeContainer looks
        /// up "Image", "PassageText" and "StemText" here.
        /// </summary>
        Dictionary<GameObject, Dictionary<string, Transform>> containerItems = new Dictionary<GameObject, Dictionary<string, Transform>>();
        SelectedFoil selectedFoil;
        SelectedFoil correctFoil;
        /// <summary>
        /// Number of correct answers in the current run. ReadCsv resets it, LoadNextItemToUI adds
        /// to it, and PostResults sends it as the number correct.
        /// </summary>
        int score;
        public static UnityEvent questionFinished = new UnityEvent();
        StandardScore standardScore;

        /// <summary>
        /// ReceiveResults writes ability, uncertainty and test time into these string controllers
        /// and then calls submit.OnSubmit.
        /// </summary>
        public ProcessSubmit submit;
        public StringParamPresenter idParamPresenter;
        public StringController abilitySend;
        public StringController uncertaintySend;
        public StringController testTimeSend;

        // Foils
        public enum SelectedFoil
        {
            /// <summary>
            /// A to D have the values 0 to 3, matching QAPrototype.correct, so LoadNextItemToUI can
            /// cast that number directly. Not_Selected never equals a cast answer, so a skipped
            /// question always scores as wrong.
            /// </summary>
            A,
            B,
            C,
            D,
            Not_Selected
        }

        /// <summary>
        /// Start runs once: it shows only the welcome panel, indexes the container children and
        /// wires every listener. The ContainsKey and ContainsValue guards keep a repeated pass from
        /// adding entries twice. Two children sharing a name in one container would still make Add
        /// throw, because the key is the name.
        /// </summary>
        void Start()
        {
            // Setup UI
            questionUI.SetActive(false);
            pictureContainer.SetActive(false);
            sentContainer.SetActive(false);
            nativeContainer.SetActive(false);
            wellDoneUI.SetActive(false);
            welcomeUI.SetActive(true);

            // Gather every item from containers
            if (!containerItems.ContainsKey(pictureContainer))
                containerItems.Add(pictureContainer, new Dictionary<string, Transform>());

            if (!containerItems.ContainsKey(sentContainer))
                containerItems.Add(sentContainer, new Dictionary<string, Transform>());

            if (!containerItems.ContainsKey(nativeContainer))
                containerItems.Add(nativeContainer, new Dictionary<string, Transform>());

            foreach (var container in containerItems)
                foreach (Transform child in container.Key.transform)
                {
                    if (!container.Value.ContainsValue(child))
                        container.Value.Add(child.name, child);
                }

            //Basic switches
            startTestButton.onClick.AddListener(delegate
            {
                // Resetting the index and textures before ReadCsv makes a retake start at the
                // first question with textures from the new form.
                itemIndex = -1;
                textures.Clear();
                ReadCsv(formId);
                toggleGroup.SetAllTogglesOff(true);                
                LoadNextItemToUI();
                welcomeUI.SetActive(false);
                questionUI.SetActive(true);
                // The layout is rebuilt after the question UI becomes visible so the new texts are
                // measured at once.
                ResizeUI();
            });

            goToLibraryButton.onClick.AddListener(delegate
            {
                welcomeUI.SetActive(true);
                wellDoneUI.SetActive(false);
                LibraryLevels.SelectChildLevelForced();
            });

            nextButton.onClick.AddListener(delegate
            {
                NextQuestion();
            });
            // Confirming a skip advances with selectedFoil still Not_Selected, so that question
            // counts as wrong.
            SkipConfirm.closedEvent.AddListener(LoadNextItemToUI);

            // The token response starts the scoring request, and the score response shows the
            // result.
            WebProvider.authenticated.AddListener(PostResults);
            WebProvider.scored.AddListener(ReceiveResults);

            resultText.text = TranslationManager._GetTranslation("checking_your_test_text");
        }

        /// <summary>
        /// Unlike Start, OnEnable runs each time the object is re-enabled, so returning to this
        /// screen always shows the welcome panel.
        /// </summary>
        void OnEnable()
        {
            questionUI.SetActive(false);
            pictureContainer.SetActive(false);
            sentContainer.SetActive(false);
            nativeContainer.SetActive(false);
            wellDoneUI.SetActive(false);
            welcomeUI.SetActive(true);
        }

        void Update()
        {
            
        }

        public void ResetProgressBeforeQuit()
        {
            itemIndex = -1;
        }

        /// <summary>
        /// The previous answer is scored here, before moving on. With 3 questions, calls at indexes
        /// -1, 0 and 1 load questions 0, 1 and 2; the call at index 2 takes the else branch to
        /// finish.
        /// </summary>
        void LoadNextItemToUI()
        {
            // If it is not the last question
            if (itemIndex < formPrototype.qAList.Count - 1)
            {
                // The itemIndex >= 0 guard keeps the first load of a run from scoring an answer
                // that was never shown.
                if (itemIndex >= 0 && correctFoil == selectedFoil)
                    score++;

                itemIndex++;

                AdjustProgress();

                // Set all toggles off
                toggleGroup.SetAllTogglesOff(true);

                selectedFoil = SelectedFoil.Not_Selected;

                // Reset foils

                QAPrototype item = formPrototype.qAList[itemIndex];

                ChangeContainer(item);

                aButton.text = item.foils[0];
                bButton.text = item.foils[1];
                cButton.text = item.foils[2];
                dButton.text = item.foils[3];

                // The stored answer index becomes a SelectedFoil so it can be compared with the
                // player's choice on the next advance.
                correctFoil = (SelectedFoil)item.correct;
            }
            else
            {
                // This branch runs after the last question: it shows the well-done panel, scores
                // the final answer and starts authentication.
                questionUI.SetActive(false);
                wellDoneUI.SetActive(true);


                // Start authentication mechanism
                goToLibraryButton.interactable = false;
                // Go to library stays disabled until ReceiveResults finishes, whether that ends in
                // a score or an error.
                StartCoroutine(WebProvider.POSTAuthToken());

                // The last answer has to be counted here, because PostResults reads score only
                // later, from the authentication callback.
                if (correctFoil == selectedFoil)
                    score++;
                
                itemIndex = -1;
                mProgressFill.fillAmount = 1;

                // With itemIndex back at -1, this call reloads the first question into the now
                // hidden question UI without scoring.
                LoadNextItemToUI();

            }
            ResizeUI();
        }

        void ReadCsv(string fileName)
        {
            resultText.text = TranslationManager._GetTranslation("checking_your_test_text");
            score = 0;

            TextAsset file = Resources.Load<TextAsset>("Lexile/tests/" + fileName);

            string[] lines;
            if (file)
            {
                // Trimming the final newline keeps an empty trailing line out of the array.
                lines = file.text.TrimEnd('\n').Split('\n');
            }
            else
            {
                return;
            }

            int previousLineIndex = 1;

            List<QAPrototype> qAList = new List<QAPrototype>();

            for (int i = 2; i < lines.Length; i++)
            {
                if (lines[i][0] != '"')
                {
                    string[] newRows = new string[i - previousLineIndex];
                    System.Array.Copy(lines, previousLineIndex, newRows, 0, i - previousLineIndex);
                    qAList.Add(new QAPrototype(newRows));
                    previousLineIndex = i;
                }
            }

            {
                // The loop never closes the final block, so it is added here, from its start to
                // the last line.
                string[] newRows = new string[lines.Length - previousLineIndex];
                System.Array.Copy(lines, previousLineIndex, newRows, 0, lines.Length - previousLineIndex);
                qAList.Add(new QAPrototype(newRows));
            }

            formPrototype = new QAFormPrototype("L" + lines[1].Split(',')[0], qAList);

            // Load Textures
            for (int i = 0; i < qAList.Count; i++)
            {
                if (qAList[i].type == QAType.Picture)
                {
                    Texture2D t = new Texture2D(1, 1);

                    t = Resources.Load<Texture2D>("Lexile/tests/" + formPrototype.formId + "/" + lines[1].Split(',')[0] + "-" + (i + 1));

                    if (!textures.ContainsKey(i))
                        textures.Add(i, t);
                }
            }
        }

        /// <summary>
        /// With no option chosen, the skip confirmation opens instead of advancing.
        /// questionFinished fires in both cases.
        /// </summary>
        void NextQuestion()
        {
            // No foil is selected
            if (!IsFoilSelected())
            {
				PresenterNavigator._OpenScreen ("LexileSkipConfirm");
			}
			else
			{
				LoadNextItemToUI();
			}

            questionFinished.Invoke();
        }

        void ChangeContainer(QAPrototype item)
        {
            activeContainer?.SetActive(false);
            switch (item.type)
            {
                case QAType.Picture:
                    {
                        activeContainer = pictureContainer;
                        activeContainer.SetActive(true);
                        // The sprite covers the whole texture loaded for the current question
                        // index, with its pivot at the centre.
                        containerItems[activeContainer]["Image"].GetComponent<Image>().sprite = Sprite.Create(textures[itemIndex], new Rect(0, 0, textures[itemIndex].width, textures[itemIndex].height), new Vector2(.5f, .5f));

                        break;
                    }
                case QAType.Sent_1:
                case QAType.Sent_2:
                    {
                        activeContainer = sentContainer;
                        activeContainer.SetActive(true);
                        containerItems[activeContainer]["PassageText"].GetComponent<Text>().text = item.passageText;
                        // The "[[]]" marker in the stem is shown as a blank line for the missing
                        // word.
                        containerItems[activeContainer]["StemText"].GetComponent<Text>().text = item.stem.Replace("[[]]", "______");

                        break;
                    }
                case QAType.Native:
                    {
                        activeContainer = nativeContainer;
                        activeContainer.SetActive(true);
                        containerItems[activeContainer]["PassageText"].GetComponent<Text>().text = item.passageText;
                        containerItems[activeContainer]["StemText"].GetComponent<Text>().text = item.stem.Replace("[[]]", "______");

                        break;
                    }
            }
        }

        /// <summary>
        /// Fill and label both count the current question as done. At index 4 of 20, the fill is
        /// 0.25 and the label reads "5 / 20".
        /// </summary>
        void AdjustProgress()
        {
            mProgressFill.fillAmount = (float)(itemIndex + 1) / formPrototype.qAList.Count;

            progressText.text = string.Format("{0} / {1}", itemIndex + 1, formPrototype.qAList.Count);
        }

        /// <summary>
        /// Chooses Bayesian scoring only when the active child has a previous test date, ability
        /// and uncertainty; otherwise it uses standard scoring. It then sends a log entry marking
        /// the request as a retest or not.
        /// </summary>
        void PostResults()
        {
            var useBayesian = false;
            var ability = 0;
            var uncertainty = 0;
            var elapsedDays = 0;

            var userObj = DatabaseTables.userProvider.GetActiveUser();
            if (userObj != null)
            {
                if (userObj is Child child)
                {
                    if (child.lexileTestDate != null && child.ability != null && child.uncertaintity != null)
                    {
                        useBayesian = true;
                        ability = child.ability.Value;
                        uncertainty = child.uncertaintity.Value;

                        var elapsed = System.DateTime.UtcNow.Subtract((System.DateTime)child.lexileTestDate);
                        // Elapsed time is floored to whole days, so 2.9 days becomes 2.
                        elapsedDays = Mathf.FloorToInt((float)elapsed.TotalDays);
                    }
                }
            }

            // Clearing the shared score first stops ReceiveResults from showing a result left over
            // from an earlier test.
            WebProvider.standardScore = null;
            // Without a token, no request is made, and ReceiveResults shows the check-internet
            // message straight away.
            if (WebProvider.authToken == null) { ReceiveResults(); return; }

            var logData = new CustomAPI.LexileLog() {
                client_secret = CustomAPI.ClientSecret,
                username = userObj?.username,
            };

            if (useBayesian)
            {
                StartCoroutine(WebProvider.BayesianScore(formPrototype.formId, score, ability, uncertainty, elapsedDays));

                logData.retest = "true";
            }
            else
            {
                StartCoroutine(WebProvider.StandardScore(formPrototype.formId, score));

                logData.retest = "false";
            }

            var api = new CustomAPI()
            {
                APIUri = CustomAPI.LexileLogUri,
                body = JsonUtility.ToJson(logData)
            };
            api.Send();
        }

        /// <summary>
        /// When WebProvider holds a score, this shows the level and passes ability, uncertainty and
        /// time to the controllers. In that case the library button is re-enabled only if submit is
        /// set. When there is no score, it shows a retry message and re-enables the button.
        /// </summary>
        void ReceiveResults()
        {
            if(WebProvider.standardScore != null)
            {
                if (standardScore == null)
                {
                    standardScore = WebProvider.standardScore;
                }
                else
                {
                    standardScore = WebProvider.standardScore;
                }

                // The shared score is consumed so a later callback cannot show it a second time.
                WebProvider.standardScore = null;

                resultText.text = TranslationManager._GetTranslation("your_at_level_level") + " " + Query.ConvertAbilityToLevel(standardScore.ability, System.DateTime.UtcNow);

                abilitySend.value = standardScore.ability.ToString();
                uncertaintySend.value = standardScore.uncertainty.ToString();
                testTimeSend.value = System.DateTime.UtcNow.ToString();

                if (submit != null)
                {
                    submit.OnSubmit();
                    goToLibraryButton.interactable = true;
                }
            }
            else
            {
                
                resultText.text = TranslationManager._GetTranslation("lexile_check_internet_and_try_again");
                goToLibraryButton.interactable = true;
                
            }

        }

        #region UTILITIES
        /// <summary>
        /// The toggles are checked in order A to D, so if several were on, the last one wins. It
        /// does not reset selectedFoil itself; LoadNextItemToUI does that for each question.
        /// </summary>
        bool IsFoilSelected()
        {
            if (aButton.isOn)
                selectedFoil = SelectedFoil.A;

            if (bButton.isOn)
                selectedFoil = SelectedFoil.B;

            if (cButton.isOn)
                selectedFoil = SelectedFoil.C;

            if (dButton.isOn)
                selectedFoil = SelectedFoil.D;

            return selectedFoil != SelectedFoil.Not_Selected;
        }
        /// <summary>
        /// Forces the option and container layouts to rebuild in the current frame after their
        /// texts change. The ?. lets the container rebuild run before any container has been
        /// chosen.
        /// </summary>
        void ResizeUI()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(toggleGroup.transform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(aButton.transform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(bButton.transform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(cButton.transform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(dButton.transform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(activeContainer?.transform.GetComponent<RectTransform>());
        }

        #endregion

        #region UI Action Foil


        // OnClicks

        public static string skipOrQuitScreen = "Dashboard";
        /// <summary>
        /// Both screen names default to the dashboard and are overwritten by DetermineProperForm
        /// before each test.
        /// </summary>
        public static string backScreen = "Dashboard";
        

        public void OnSkipOrQuitButton()
        {
            PresenterNavigator._OpenScreen(skipOrQuitScreen);
        }

        public void OnBackButton()
        {
            PresenterNavigator._OpenScreen(backScreen);
        }
        #endregion
    }
}
