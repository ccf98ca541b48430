/*
 * Builds the account screens of the app scene and gives tests helpers to drive them. The
 * constructor only stores a callback in Scenes.MoreScreens. Scenes passes that callback the
 * canvas, and the callback creates the screens, the result modal and its PresenterProcess, the
 * profile list, the two pickers, the parental gate, the privacy policy and the Login component,
 * filling the public fields as it goes. Until the callback has run, those fields stay null. The
 * static Form, Toggles and Click helpers work without it: Form builds a detached query form,
 * Toggles finds a picker's toggles through its first param source, and Click sends a pointer
 * click.
 */
using System.Collections.Generic;
using System.Linq;
using Calrorio.App.UI.Screens;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calrorio.Tests.Helpers
{
    /// <summary>
    /// What the account screens of scene "app" hold, built with the project's own components: the
    /// process result modal (PresenterProcess's main one), the screens the account jobs open, the
    /// profile selector's list, the parental gate, the privacy policy and the login chain; and the
    /// forms: a button with its ProcessSubmit and input fields as its param sources.
    /// </summary>
    public sealed class Accounts
    {
        /// <summary>
        /// Each name becomes a PresenterScreen under the canvas, keyed by that name in the
        /// dictionary the callback builds, so a repeated name would make ToDictionary throw.
        /// </summary>
        public static readonly string[] Screens = { "Login", "LoginScreen", "AddChild", "Dashboard", "AvatarPickerReg", "TopicPickerReg", "PrivacyPolicy", "UserType", "ParentalGate" };
        /// <summary>
        /// This and the fields below are assigned only inside the MoreScreens callback and are
        /// replaced each time it runs.
        /// </summary>
        public ProcessResultModal Result;
        public ListPresenter Profiles;
        public ParentalGate Gate;
        public PrivacyPolicy Policy;
        public ProcessSubmit AvatarPick, TopicPick;

        /// <summary>
        /// Components are added in the order given, after Scenes.Object has created the named
        /// object under parent.
        /// </summary>
        static GameObject Go(string name, Transform parent, params System.Type[] types)
        {
            var go = Scenes.Object(name, parent);
            foreach (var t in types) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// One property source is built from query, field and depth and stored in whichever source
        /// field the concrete presenter has; the type checks run in order and the first match wins,
        /// and a presenter matching none gets no source.
        /// </summary>
        static T Presenter<T>(GameObject go, string query, string field = "", int depth = 0) where T : Presenter
        {
            var p = go.AddComponent<T>();
            var source = new PresenterPropertyProperty { queryMethodName = query, fieldName = field, listDepth = depth };
            if (p is ListPresenter l) l.field = source;
            else if (p is ListItemPresenter i) i.field = source;
            else if (p is StringPresenter s) s.stringSource = source;
            else if (p is ToggleIdPresenter t) t.idSource = source;
            else if (p is StringParamPresenter sp) sp.stringSource = source;
            return p;
        }

        public Accounts()
        {
            // The assignment replaces any callback set before, so only the latest Accounts
            // instance fills its fields.
            Scenes.MoreScreens = canvas =>
            {
                // Each screen gets an empty tab list so PresenterScreen never sees a null
                // presenterTabs.
                var screens = Screens.ToDictionary(n => n, n => { var go = Go(n, canvas, typeof(PresenterScreen)); go.GetComponent<PresenterScreen>().presenterTabs = new List<PresenterTab>(); return go; });
                var result = Go("Result", canvas, typeof(PresenterScreen), typeof(ProcessResultModal));
                result.GetComponent<PresenterScreen>().type = PresenterScreen.Type.Modal;
                result.GetComponent<PresenterScreen>().presenterTabs = new List<PresenterTab>();
                Result = result.GetComponent<ProcessResultModal>();
                Result.closeButton = Go("close", result.transform, typeof(Button)).GetComponent<Button>();
                Result.closeButton.gameObject.SetActive(true);
                // Closing the modal deactivates the whole Result object, which is how tests see it
                // dismissed.
                Result.closeAction.AddListener(() => result.SetActive(false));
                var process = Go("Process", canvas, typeof(PresenterProcess));
                // The process is linked to the modal before it is activated, so anything that
                // reads mainProcessResultModal on activation finds it set.
                process.GetComponent<PresenterProcess>().mainProcessResultModal = Result;
                process.SetActive(true);

                Presenter<StringPresenter>(Go("logout", screens["LoginScreen"].transform), "LoginScreen").gameObject.SetActive(true);
                // This relies on the canvas already holding a ProfileSelector child; the list
                // reads the query's "items" at depth 1.
                Profiles = Presenter<ListPresenter>(Go("profiles", canvas.Find("ProfileSelector"), typeof(DropdownProfile)), "ProfileSelector", "items", 1);
                // The list item template has no parent; ListPresenter uses it as listItemPrefab,
                // and each item shows its "id" in a Text.
                var item = Go("profile", null);
                Presenter<ListItemPresenter>(item, "ProfileSelector", "items", 1);
                Presenter<StringPresenter>(Go("id", item.transform, typeof(Text)), "ProfileSelector", "id", 1).gameObject.SetActive(true);
                item.SetActive(true);
                Profiles.listItemPrefab = item;
                Profiles.gameObject.SetActive(true);
                AvatarPick = Picker(screens["AvatarPickerReg"], "AvatarPicker", "AvatarPickerOnboardingRequest");
                TopicPick = Picker(screens["TopicPickerReg"], "TopicPicker", "TopicPickerOnboardingRequest");

                var gate = screens["ParentalGate"];
                // The gate opens as a window, unlike the modal result and error screens.
                gate.GetComponent<PresenterScreen>().type = PresenterScreen.Type.Window;
                Gate = gate.AddComponent<ParentalGate>();
                Gate.mButtonSubmit = Child<Button>(gate, "submit");
                Gate.mTextQuestion = Child<Text>(gate, "question");
                Gate.mInputAnswer = Child<InputField>(gate, "answer");
                // One error modal under the canvas is shared by the gate and, further down, the
                // privacy policy.
                Gate.mModalError = Go("ParentalGateError", canvas, typeof(PresenterScreen));
                Gate.mModalError.GetComponent<PresenterScreen>().presenterTabs = new List<PresenterTab>();
                Gate.mModalError.GetComponent<PresenterScreen>().type = PresenterScreen.Type.Modal;

                var policy = screens["PrivacyPolicy"];
                Policy = policy.AddComponent<PrivacyPolicy>();
                Policy.mToggleAcceptPolicy = Child<Toggle>(policy, "policy");
                Policy.mToggleAcceptTerms = Child<Toggle>(policy, "terms");
                Policy.mButtonSubmit = Child<Button>(policy, "submit");
                Policy.mModalError = Gate.mModalError;
                screens["Login"].AddComponent<Login>();
            };
        }

        /// <summary>
        /// Creates the named child under parent with one component of type T, activates it, and
        /// returns that component.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = Go(name, parent.transform, typeof(T));
            go.SetActive(true);
            return go.GetComponent<T>();
        }

        /// <summary>A picker screen as its query feeds it: a toggle with its id for each item, the child's id, and the button whose ProcessSubmit sends both.</summary>
        static ProcessSubmit Picker(GameObject screen, string query, string request)
        {
            // Two sources feed the picker's request: the toggle list supplies "selectedIds"
            // through ToggleGroupController, and a string param presenter supplies "childId".
            var list = Presenter<ListPresenter>(Go("items", screen.transform), query, "items", 1);
            list.gameObject.AddComponent<ToggleGroupController>().param = new PresenterParamProperty { queryMethodName = request, paramName = "selectedIds" };
            // This is a detached item template, in the same form as the profile list's, with one
            // Toggle per item bound to the item's "id".
            var item = Go("item", null);
            Presenter<ListItemPresenter>(item, query, "items", 1);
            Presenter<ToggleIdPresenter>(Go("toggle", item.transform, typeof(Toggle)), query, "id", 1).gameObject.SetActive(true);
            item.SetActive(true);
            list.listItemPrefab = item;
            list.gameObject.SetActive(true);
            // The query's "targetUserId" field is read and passed on as the request's "childId"
            // param.
            var childId = Presenter<StringParamPresenter>(Go("childId", screen.transform), query, "targetUserId");
            childId.param = new PresenterParamProperty { queryMethodName = request, paramName = "childId" };
            childId.gameObject.SetActive(true);
            var submit = Go("submit", screen.transform, typeof(Button)).AddComponent<ProcessSubmit>();
            submit.requestQuery = new PresenterQueryProperty { method = request };
            // The list comes first in paramSources because Toggles reads paramSources[0] to find
            // the toggles.
            submit.paramSources = new List<GameObject> { list.gameObject, childId.gameObject };
            submit.gameObject.SetActive(true);
            return submit;
        }

        /// <summary>The picker's toggles for the given ids, once its list shows them all.</summary>
        public static Toggle[] Toggles(ProcessSubmit picker, params string[] ids) =>
            picker.paramSources[0].GetComponentsInChildren<ToggleIdPresenter>().Where(t => ids.Contains(t.GetPropertyValue<string>())).Select(t => t.GetComponent<Toggle>()).ToArray();

        /// <summary>A form: input fields giving the query's params, and a button whose ProcessSubmit runs the query.</summary>
        public static ProcessSubmit Form(string method, params (string param, string value)[] fields)
        {
            // For example, Form("Register", ("name", "kid")) builds a parentless "Register" object
            // with one InputField holding "kid" that feeds param "name", and a submit button whose
            // ProcessSubmit runs "Register".
            var form = Go(method, null);
            foreach (var (param, value) in fields)
            {
                var input = Go(param, form.transform, typeof(InputField), typeof(InputFieldController));
                input.GetComponent<InputField>().text = value;
                input.GetComponent<InputFieldController>().param = new PresenterParamProperty { queryMethodName = method, paramName = param };
                input.SetActive(true);
            }
            var submit = Go("submit", form.transform, typeof(Button)).AddComponent<ProcessSubmit>();
            submit.requestQuery = new PresenterQueryProperty { method = method };
            // Passing true includes inactive objects, so every InputFieldController under the form
            // is collected in hierarchy order.
            submit.paramSources = form.GetComponentsInChildren<InputFieldController>(true).Select(c => c.gameObject).ToList();
            submit.gameObject.SetActive(true);
            form.SetActive(true);
            return submit;
        }

        /// <summary>Clicks the object as a pointer would.</summary>
        public static void Click(Component c) => ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }
}
