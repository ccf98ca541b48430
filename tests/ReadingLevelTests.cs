/*
 * Drives the reading-level test screen through the app, with the scoring and class API base URLs
 * pointed at the server started by ServerTest. BuildTestScreen builds the screen's object tree by
 * hand and sets FormManager's fields by reflection; it is registered through Scenes.MoreScreens so
 * that the app creates the screen when its scenes start. StartWithChild starts the app, turns off
 * response modals, registers a parent and a child and logs the child in. TakeTest clicks through
 * every question, and ChildOnServer reads the child's saved record straight from the server's HTTP
 * API. The tests check which form is chosen, the ability and uncertainty saved, and that refused
 * scoring saves nothing yet lets the child leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using Calrorio.Lexile;
using Calrorio.Server;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Calrorio.Tests
{
    /// <summary>J47 the reading-level test: form chosen by age then ability, questions answered, level scored and saved to the child.</summary>
    public class ReadingLevelTests : ServerTest
    {
        /// <summary>
        /// Entry i is the right letter for question i, and TakeTest takes its length, eight, as the
        /// question count.
        /// </summary>
        static readonly string[] answers = { "B", "C", "C", "A", "A", "B", "D", "A" }; // the key of every form shipped
        /// <summary>
        /// These fields are filled by BuildTestScreen when the app builds its scenes, so they stay
        /// null until Scenes.Start has run.
        /// </summary>
        FormManager form;
        Button start, next, toLibrary;
        readonly Dictionary<string, Toggle> foils = new Dictionary<string, Toggle>();
        Text result, progress;
        ProcessSubmit submit;

        /// <summary>
        /// With startTables false, ServerTest only restarts the process; the tables start later,
        /// with the app, in StartWithChild.
        /// </summary>
        public ReadingLevelTests() : base(startTables: false)
        {
            Environment.SetEnvironmentVariable("CALRORIO_SCORING_BASE", Server.BaseUrl + "scoring/");
            Environment.SetEnvironmentVariable("CALRORIO_CLASSAPI_BASE", Server.BaseUrl + "classapi/");
            // The app calls BuildTestScreen with its canvas while it builds the scenes.
            Scenes.MoreScreens = BuildTestScreen;
        }

        public override void Dispose()
        {
            base.Dispose();
            Scenes.MoreScreens = null;
            // ScoringAccepts is static, so it is reset here for the tests that expect refused
            // scoring.
            StandInServer.ScoringAccepts = false;
            Environment.SetEnvironmentVariable("CALRORIO_SCORING_BASE", null);
            Environment.SetEnvironmentVariable("CALRORIO_CLASSAPI_BASE", null);
        }

        /// <summary>
        /// Writes an instance field by name, public or private; a name that does not exist gives a
        /// null FieldInfo and a NullReferenceException.
        /// </summary>
        static void Set(object o, string field, object value) =>
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);

        /// <summary>The test's screen as its prefab holds it: welcome, question and well-done panels, the containers, four foils and the submit with its params.</summary>
        void BuildTestScreen(Transform canvas)
        {
            var screen = Scenes.Object("ReadingTest", canvas);
            screen.AddComponent<RectTransform>();
            // An empty tab list is given so that PresenterScreen has a list to read.
            screen.AddComponent<PresenterScreen>().presenterTabs = new List<PresenterTab>();
            form = screen.AddComponent<FormManager>();
            var welcome = Reader.Go("Welcome", screen.transform);
            var question = Reader.Go("Question", screen.transform);
            var done = Reader.Go("WellDone", screen.transform);
            start = Reader.Part<Button>(welcome.transform, "Start");
            next = Reader.Part<Button>(question.transform, "Next");
            toLibrary = Reader.Part<Button>(done.transform, "GoToLibrary");
            result = Reader.Part<Text>(done.transform, "Result");
            progress = Reader.Part<Text>(question.transform, "Progress");
            var picture = Reader.Go("Picture", question.transform);
            Reader.Go("Image", picture.transform, typeof(Image));
            var sent = Reader.Go("Sent", question.transform);
            var native = Reader.Go("Native", question.transform);
            foreach (var c in new[] { sent, native })
                foreach (var t in new[] { "PassageText", "StemText" }) Reader.Go(t, c.transform, typeof(Text));
            var group = Reader.Part<ToggleGroup>(question.transform, "Foils");
            // allowSwitchOff lets every foil be off, so no answer is picked when a question shows.
            group.allowSwitchOff = true;
            foreach (var letter in new[] { "A", "B", "C", "D" })
            {
                var option = Reader.Go(letter, group.transform, typeof(Toggle), typeof(LexileOptionButton));
                var toggle = option.GetComponent<Toggle>();
                toggle.group = group;
                var button = option.GetComponent<LexileOptionButton>();
                Set(button, "toggle", toggle);
                Set(button, "textUI", Reader.Part<Text>(option.transform, "Label"));
                // The FormManager field name comes from the letter, for example "A" gives
                // "aButton".
                Set(form, letter.ToLower() + "Button", button);
                foils[letter] = toggle;
            }
            // Sets FormManager's other fields by name to the panels, buttons, texts and containers
            // built above.
            foreach (var (field, value) in new (string, object)[] { ("welcomeUI", welcome), ("questionUI", question), ("wellDoneUI", done),
                ("startTestButton", start), ("nextButton", next), ("goToLibraryButton", toLibrary), ("resultText", result), ("progressText", progress),
                ("headerText", Reader.Part<Text>(question.transform, "Header")), ("pictureContainer", picture), ("sentContainer", sent), ("nativeContainer", native), ("toggleGroup", group) })
                Set(form, field, value);
            form.mProgressFill = Reader.Part<Image>(question.transform, "Fill");

            submit = Reader.Go("Submit", done.transform, typeof(ProcessSubmit)).GetComponent<ProcessSubmit>();
            // The submit sends SendLexileResultsReq, and its parameters come from the objects
            // added to paramSources below.
            submit.requestQuery = new PresenterQueryProperty { method = "SendLexileResultsReq" };
            form.submit = submit;
            form.idParamPresenter = Reader.Part<StringParamPresenter>(screen.transform, "Id");
            // The id parameter is read from the active user's id, so the result is saved to
            // whoever is logged in, here the child.
            form.idParamPresenter.stringSource = new PresenterPropertyProperty { queryMethodName = "ActiveUser", fieldName = "id" };
            form.idParamPresenter.param = new PresenterParamProperty { queryMethodName = "SendLexileResultsReq", paramName = "id" };
            submit.paramSources.Add(form.idParamPresenter.gameObject);
            // Builds a controller under the well-done panel, named after its parameter, binds it
            // to that parameter of SendLexileResultsReq and adds it to the submit's sources.
            StringController Send(string param)
            {
                var c = Reader.Part<StringController>(done.transform, param);
                c.param = new PresenterParamProperty { queryMethodName = "SendLexileResultsReq", paramName = param };
                submit.paramSources.Add(c.gameObject);
                return c;
            }
            form.abilitySend = Send("ability");
            form.uncertaintySend = Send("uncertainty");
            form.testTimeSend = Send("lexileTestDate");
        }

        /// <summary>
        /// The assert needs a handler to take the click, so a button missing from the screen fails
        /// here.
        /// </summary>
        static void Click(Component c) => Assert.True(ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler));

        /// <summary>The app started, a parent with a child of this age registered and the child logged in.</summary>
        (string name, string password) StartWithChild(int age)
        {
            Scenes.Start();
            // Waits until the app has left FirstScreen; the limit is 30.
            Pump(() => PresenterNavigator.GetActivePresenterScreen() is PresenterScreen s && s.name != "FirstScreen", 30);
            // Every response code is set not to show a result modal, so no modal stands over the
            // test screen.
            var codes = Enum.GetValues<EProcessResponseCode>().Select(c => new ProcessResponseCode { responseCode = c, showResultModal = false }).ToArray();
            Set(UnityEngine.Object.FindObjectOfType<PresenterConfig>().processResponses, "codes", codes);
            RegisterAndLogIn();
            string child = NewName();
            Assert.Equal((RegisteredState.Registered, null), Answer<RegisteredState>(cb => Users.RegisterChild(new Child { username = child, name = "Kim", age = age }, "kimpw1", cb)));
            // Logging in as the child makes it the active user whose id the submit sends.
            Assert.Equal((LoginState.LoggedIn, null), Answer<LoginState>(cb => Users.Login(cb, child, "kimpw1")));
            return (child, "kimpw1");
        }

        /// <summary>Opens the test and answers every question, the first wrong when asked.</summary>
        void TakeTest(bool firstWrong)
        {
            PresenterNavigator._OpenScreen("ReadingTest");
            Pump(() => start.isActiveAndEnabled);
            // One frame after Start is shown, before the click.
            Host.RunFrames(1);
            Click(start);
            for (int i = 0; i < answers.Length; i++)
            {
                // Progress reads "1 / 8" before the first answer and "8 / 8" before the last.
                Assert.Equal($"{i + 1} / {answers.Length}", progress.text);
                // Question 0's key is B, so choosing D makes exactly one answer wrong.
                Click(foils[i == 0 && firstWrong ? "D" : answers[i]]);
                Click(next);
                Host.RunFrames(1);
            }
        }

        static JObject ChildOnServer((string name, string password) child)
        {
            using var http = new HttpClient { BaseAddress = new Uri(Server.BaseUrl) };
            // Logs in with the child's name and password through the token endpoint, blocking on
            // .Result.
            var login = JObject.Parse(http.PostAsync("api/oauth/token", new StringContent(new JObject { ["username"] = child.name, ["password"] = child.password }.ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + login["access_token"]);
            // Gives the "result" object of the child's own record.
            return (JObject)JObject.Parse(http.GetStringAsync("api/mobile/me").Result)["result"];
        }

        [Fact]
        public void TestOnTheFormForTheAgeIsScoredAndSavedThenTheAbilityPicksTheForm()
        {
            StandInServer.ScoringAccepts = true;
            // With no saved ability, the form is chosen by the child's age, 6.
            var child = StartWithChild(6);
            DetermineProperForm._SelectProperTestForm();
            Assert.Equal("L2774", FormManager.formId);
            UIModel saved = null;
            // processSuccess gives the saved model, and the test waits for it before reading the
            // server.
            submit.processSuccess.AddListener(m => saved = m);
            TakeTest(firstWrong: false);
            Pump(() => saved != null);

            // 8 of 8 on a form measured at 300: the stand-in's standard score.
            var onServer = ChildOnServer(child);
            Assert.Equal(583, (int)onServer["ability"]);
            Assert.Equal(146, (int)onServer["uncertaintity"]);
            Assert.NotNull(onServer["lexileTestDate"]);
            Assert.True(toLibrary.interactable);
            // The result text ends with the level converted from 583 at the current date.
            Assert.EndsWith(" " + Query.ConvertAbilityToLevel(583, DateTime.UtcNow), result.text);

            // The saved ability now outranks the age: 583 is past the first step of 400.
            DetermineProperForm._SelectProperTestForm();
            Assert.Equal("L2777", FormManager.formId);

            // A retest on that form, one wrong (661 alone), is weighed with the earlier 583.
            saved = null;
            TakeTest(firstWrong: true);
            Pump(() => saved != null);
            onServer = ChildOnServer(child);
            // The combined estimate lies between the earlier 583 and the retest's 661 alone, with
            // an uncertainty below the first 146.
            Assert.InRange((int)onServer["uncertaintity"], 1, 145);
            Assert.InRange((int)onServer["ability"], 584, 660);

            // No longer let by the test, the service refuses even the token it issued: nothing is scored or saved.
            StandInServer.ScoringAccepts = false;
            TakeTest(firstWrong: false);
            Pump(() => toLibrary.interactable);
            // The refusal shows the translated retry message and still enables the button back to
            // the library.
            Assert.Equal(TranslationManager._GetTranslation("lexile_check_internet_and_try_again"), result.text);
            // The ability stays as the retest saved it.
            Assert.Equal(onServer["ability"], ChildOnServer(child)["ability"]);
            // No exception was raised in the app's frames during the whole run.
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void RefusedScoringSavesNoLevelAndLetsTheChildLeave()
        {
            // ScoringAccepts stays false here, and at age 10 with no saved ability the form is
            // L2780.
            var child = StartWithChild(10);
            DetermineProperForm._SelectProperTestForm();
            Assert.Equal("L2780", FormManager.formId);
            TakeTest(firstWrong: false);
            Pump(() => toLibrary.interactable);
            Assert.Equal(TranslationManager._GetTranslation("lexile_check_internet_and_try_again"), result.text);
            // 30 more frames give a late save time to arrive, and the ability must still be
            // absent.
            Host.RunFrames(30);
            Assert.Null(ChildOnServer(child)["ability"]);
            Assert.Empty(Host.Exceptions);
        }
    }
}
