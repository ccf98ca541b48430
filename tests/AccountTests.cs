/*
 * Drives the account screens end to end: each test starts the app scene, fills a request form
 * built by Accounts.Form, clicks its button and waits frame by frame for the result modal or the
 * next screen. Press ties this together by hooking the submit's success and error events,
 * clicking, closing the result modal and reporting which event fired, so each Submit both gives
 * the outcome and leaves the modal closed for the next step. The helpers must run in order:
 * StartApp before any Submit, and RegisterTeacher before AddChild. ProfileId opens the profile
 * selector, and its result feeds a switch or a delete.
 */
using System;
using System.Linq;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Calrorio.Tests
{
    /// <summary>J4–J16 accounts: each job from its button's ProcessSubmit through the request query to the server stand-in and the next screen.</summary>
    public class AccountTests : ServerTest
    {
        /// <summary>
        /// A new instance is made for each test, so nothing read through it carries over; its
        /// Result, Profiles, Gate, Policy and picker members are only read after StartApp has built
        /// the scene.
        /// </summary>
        readonly Accounts ui = new Accounts();
        public AccountTests() : base(startTables: false) { }
        /// <summary>
        /// The screen builder is reset before the base disposal so one set during a test cannot
        /// reach the next test's scene.
        /// </summary>
        public override void Dispose() { Scenes.MoreScreens = null; base.Dispose(); }

        /// <summary>
        /// Null while no presenter screen is active, so a wait on a screen name simply keeps
        /// pumping instead of throwing.
        /// </summary>
        static string Screen => PresenterNavigator.GetActivePresenterScreen()?.name;
        /// <summary>
        /// _OpenScreen only starts the switch; the pump waits until the navigator reports that
        /// screen as active, failing the test after Pump's default 20 seconds.
        /// </summary>
        static void Open(string screen) { PresenterNavigator._OpenScreen(screen); Pump(() => Screen == screen); }

        void StartApp(string first = "AppIntroSlideshow")
        {
            Scenes.Start();
            // Allows 30 seconds rather than Pump's default 20, since the whole scene starts here.
            Pump(() => Screen == first, 30);
        }

        /// <summary>
        /// Each tuple is a field name and its value, e.g. ("email", email); the form for the named
        /// request method is built with them and pressed at once.
        /// </summary>
        bool Submit(string method, params (string, string)[] fields) => Press(Accounts.Form(method, fields));

        /// <summary>Clicks the button, waits for the result modal and closes it; gives whether the process succeeded.</summary>
        bool Press(ProcessSubmit submit)
        {
            // One frame first, so the components Accounts.Form created have gone through a frame
            // before listeners are attached and the button is clicked.
            Host.RunFrames(1);
            // Left null until an event fires; if neither fired, ok.Value would throw
            // InvalidOperationException rather than quietly report failure.
            bool? ok = null;
            submit.processSuccess.AddListener(_ => ok = true);
            submit.processError.AddListener(_ => ok = false);
            Accounts.Click(submit.GetComponent<Button>());
            // The result modal appears for both outcomes, since failed submits below also pass
            // through this wait; closing it keeps it from covering the next step.
            Pump(() => ui.Result.isActiveAndEnabled);
            Accounts.Click(ui.Result.closeButton);
            return ok.Value;
        }

        /// <summary>Opens the profile selector and gives the id presenter of the profile shown for the user.</summary>
        StringPresenter ProfileId(string userId)
        {
            Open("ProfileSelector");
            // The selector fills its list over frames, so the lookup is a delegate re-run each
            // frame; it matches the StringPresenter whose Text equals the user id, and is called
            // once more after the wait to return it.
            Func<StringPresenter> find = () => ui.Profiles.GetComponentsInChildren<StringPresenter>().FirstOrDefault(p => p.GetComponent<Text>().text == userId);
            Pump(() => find() != null);
            return find();
        }

        /// <summary>
        /// Meets the rule checked in ValidatorFollowsTheFieldRules, which rejects all-lower,
        /// all-upper and digit-less variants of it.
        /// </summary>
        static string Password => "Secret12";
        /// <summary>
        /// Seven years before the current year, inside the range ValidateBirthYear accepts; next
        /// year and nineteen years back are both rejected.
        /// </summary>
        static string Year => (DateTime.Now.Year - 7).ToString();

        string RegisterTeacher()
        {
            string email = NewName() + "@school.example";
            // The registration must succeed; the address is returned so a test can log in with it
            // again later.
            Assert.True(Submit("RegisterAdultReq", ("email", email), ("password", Password), ("passwordAgain", Password), ("name", "Pat Hill"), ("type", "Teacher"), ("school", "Hill Primary")));
            return email;
        }

        Child AddChild(string name = null)
        {
            name ??= "kid" + NewName();
            Assert.True(Submit("RegisterChildReq", ("username", name), ("password", Password), ("passwordAgain", Password), ("name", "Sam"), ("birthYear", Year)));
            // Single throws if no child or several children have this username, so it also checks
            // that exactly one was stored.
            return Users.GetMyChildren().OfType<Child>().Single(c => c.username == name);
        }

        [Fact]
        public void LogInWithAWrongPasswordStaysAndWithTheRightOneOpensTheProfileSelector()
        {
            StartApp();
            Assert.False(Submit("LoginRequest", ("userName", "teacher@school.example"), ("password", "Wrong123")));
            // The translated login_error text is what the failed request left as the error, and
            // neither the screen nor the logged-in user changed.
            Assert.Equal(TranslationManager._GetTranslation("login_error"), ServerError.Get());
            Assert.Equal("AppIntroSlideshow", Screen);
            Assert.Null(Users.GetLoggedInUser());

            Host.RunFrames((int)(181 / Host.FrameStep)); // past UserManager's refresh period: its refresh starts as the login lands
            Assert.True(Submit("LoginRequest", ("userName", "teacher@school.example"), ("password", "Teach123")));
            Pump(() => Screen == "ProfileSelector");
            Assert.Equal("teacher@school.example", Users.GetLoggedInUser().username);
        }

        [Fact]
        public void ALoginIsOnlineWhenItsCallbackRunsThoughNoTableRefreshesAfterIt()
        {
            var table = new DatabaseUserTable(Calrorio.DataConnection.API.EndpointProvider.AccountEndpoint);
            UsertableInnerState? inner = null;
            // The wrapper reads InnerState at the moment Login reports back, before handing state
            // and code on to Answer, so the assertion sees the state as of the callback and not
            // after any later refresh.
            Answer<LoginState>(cb => table.Login((state, code) => { inner = table.InnerState; cb(state, code); }, "teacher@school.example", "Teach123"));
            Assert.Equal(UsertableInnerState.Online_LoggedIn, inner);
        }

        [Fact]
        public void ClassCodeLogsTheChildInAndLogOutLeavesNoUser()
        {
            StartApp();
            // An unknown class code fails with the student_code_not_correct text; a known one logs
            // in the child behind it, miareads.
            Assert.False(Submit("LoginCodeRequest", ("accessCode", "CLASS-NONE")));
            Assert.Equal(TranslationManager._GetTranslation("student_code_not_correct"), ServerError.Get());
            Assert.True(Submit("LoginCodeRequest", ("accessCode", "CLASS-MIA")));
            Pump(() => Screen == "ProfileSelector");
            Assert.Equal("miareads", Users.GetLoggedInUser().username);

            // Opening the login screen alone logs the user out; no LogOut call is made here.
            Open("LoginScreen");
            Assert.Null(Users.GetLoggedInUser());
        }

        [Fact]
        public void PasswordRecoveryOfAKnownAddressReturnsToLoginAndOfAnUnknownOneShowsWhy()
        {
            StartApp();
            string email = RegisterAndLogIn();
            Assert.True(Submit("PasswordRecoveryRequest", ("email", email)));
            Pump(() => Screen == "Login");
            // An unknown address fails with pwd_recovery_failed and the screen stays on Login.
            Assert.False(Submit("PasswordRecoveryRequest", ("email", "nobody@nowhere.example")));
            Assert.Equal(TranslationManager._GetTranslation("pwd_recovery_failed"), ServerError.Get());
            Assert.Equal("Login", Screen);
        }

        [Fact]
        public void RegisteredTeacherLandsLoggedInAndAddsAChildUnderAFreeName()
        {
            StartApp();
            string email = RegisterTeacher();
            Pump(() => Screen == "AddChild");
            Assert.IsType<Teacher>(Users.GetLoggedInUser());
            Assert.Equal(email, Users.GetLoggedInUser().username);

            // miareads is already taken by the class-code child, so adding it under the teacher
            // fails and leaves the teacher with no children.
            Assert.False(Submit("RegisterChildReq", ("username", "miareads"), ("password", Password), ("passwordAgain", Password), ("name", "Mia"), ("birthYear", Year)));
            Assert.Equal(TranslationManager._GetTranslation("reg_child_already_exists"), ServerError.Get());
            Assert.Empty(Users.GetMyChildren());
            AddChild();
            // After a child is added, the AddChild screen stays open.
            Assert.Equal("AddChild", Screen);
        }

        [Fact]
        public void AdultPasswordChangesOnlyWithTheRightOldPassword()
        {
            StartApp();
            string email = RegisterTeacher();
            // targetData names the field being saved; with a wrong oldPassword the request fails
            // and nothing changes.
            Assert.False(Submit("SaveAdultRequest", ("targetData", "newPassword"), ("oldPassword", "Wrong123"), ("newPassword", "Newer123")));
            Assert.True(Submit("SaveAdultRequest", ("targetData", "newPassword"), ("oldPassword", Password), ("newPassword", "Newer123")));
            Pump(() => Screen == "Dashboard");
            // Logging out and in again checks the change on the server: the old password is
            // refused and the new one accepted.
            Users.LogOut();
            Assert.Equal(LoginState.Error, Answer<LoginState>(cb => Users.Login(cb, email, Password)).state);
            Assert.Equal(LoginState.LoggedIn, Answer<LoginState>(cb => Users.Login(cb, email, "Newer123")).state);
        }

        [Fact]
        public void ChildIsEditedThenDeleted()
        {
            StartApp();
            RegisterTeacher();
            var child = AddChild();
            // The username and birth year are sent with their current values and the new password
            // empty, so only the name differs from what is stored.
            Assert.True(Submit("SaveChildRequest", ("targetUserId", child.id), ("name", "Samira"), ("username", child.username), ("birthYear", Year), ("newPassword", "")));
            Pump(() => Screen == "Dashboard");
            Assert.Equal("Samira", Users.GetUser(child.id).name);

            // DeleteChild is given the target through the profile selector's id presenter before
            // the delete request is submitted.
            new UnityEngine.GameObject("delete").AddComponent<DeleteChild>().SetCurrentChild(ProfileId(child.id));
            Assert.True(Submit("DeleteChildRequest"));
            Assert.Null(Users.GetUser(child.id));
            Assert.Empty(Users.GetMyChildren());
        }

        /// <summary>A teacher registers, adds a child and switches to it in the profile selector: the child is sent to the avatar picker.</summary>
        Child NewChildOnTheAvatarPicker()
        {
            StartApp();
            RegisterTeacher();
            var child = AddChild();
            // The switch uses the id presenter found for the new child in the selector; a child
            // without an avatar then ends on AvatarPickerReg.
            ui.Profiles.GetComponent<DropdownProfile>().SwitchUser(ProfileId(child.id));
            Pump(() => Screen == "AvatarPickerReg");
            return child;
        }

        [Fact]
        public void ProfileSelectorSwitchesToAChildWhoGoesOnToTheAvatarPicker()
        {
            var child = NewChildOnTheAvatarPicker();
            Assert.Equal(child.id, Users.GetActiveUser().id);
        }

        [Fact]
        public void ParentalGateRefusesAWrongSumAndAPassLeadsThroughThePrivacyPolicy()
        {
            StartApp();
            Open("Login");
            // Called on the Login component before the gate opens, so that passing the gate leads
            // on to the privacy policy as checked below.
            PresenterNavigator.GetPresenterScreen("Login").GetComponent<Calrorio.App.UI.Screens.Login>().RegisterParentalEventFinished();
            PresenterNavigator._OpenScreen("ParentalGate");
            Pump(() => ui.Gate.isActiveAndEnabled);
            Host.RunFrames(1);
            // Splits the question on spaces and sums each token that parses as an integer; for
            // "What is 3 + 4 ?" it gives 7, so the 8 entered next is wrong by one. It is a
            // delegate, so each call reads the current question.
            Func<int> sum = () => ui.Gate.mTextQuestion.text.Split(' ').Where(t => int.TryParse(t, out _)).Sum(int.Parse);
            ui.Gate.mInputAnswer.text = (sum() + 1).ToString();
            Accounts.Click(ui.Gate.mButtonSubmit);
            // A wrong answer shows the gate's error modal, keeps the gate open and leaves the
            // screen on Login.
            Pump(() => ui.Gate.mModalError.activeSelf);
            Assert.True(ui.Gate.isActiveAndEnabled);
            Assert.Equal("Login", Screen);

            ui.Gate.mInputAnswer.text = sum().ToString();
            Accounts.Click(ui.Gate.mButtonSubmit);
            Pump(() => Screen == "PrivacyPolicy");
            Host.RunFrames(1);
            // With only the policy accepted, the screen is still PrivacyPolicy five frames later;
            // both toggles are needed to reach UserType.
            ui.Policy.mToggleAcceptPolicy.isOn = true;
            Accounts.Click(ui.Policy.mButtonSubmit);
            Host.RunFrames(5);
            Assert.Equal("PrivacyPolicy", Screen);
            ui.Policy.mToggleAcceptTerms.isOn = true;
            Accounts.Click(ui.Policy.mButtonSubmit);
            Pump(() => Screen == "UserType");
        }

        [Fact]
        public void ALoginScreenBuiltAgainOpensTheUserTypeScreenOnceAfterThePrivacyPolicy()
        {
            // The app is started and its Login screen built, then the host is cleared and both are
            // done again; the count below checks that UserType is loaded once, not once for each
            // Login screen built.
            StartApp(); Open("Login"); Host.RunFrames(1);
            Host.Clear();
            StartApp(); Open("Login"); Host.RunFrames(1);
            int opened = 0;
            var userType = PresenterNavigator.GetPresenterScreen("UserType");
            // The event may be null on this screen, so it is created before the counting listener
            // is added.
            userType.BeforeLoadScreen ??= new UnityEngine.Events.UnityEvent<PresenterScreen.BeforeLoadState>();
            userType.BeforeLoadScreen.AddListener(_ => opened++);
            Open("PrivacyPolicy"); Host.RunFrames(1);
            ui.Policy.mToggleAcceptPolicy.isOn = true;
            ui.Policy.mToggleAcceptTerms.isOn = true;
            Accounts.Click(ui.Policy.mButtonSubmit);
            // Five extra frames give a second, late load of UserType time to show up in the count.
            Pump(() => Screen == "UserType"); Host.RunFrames(5);
            Assert.Equal(1, opened);
        }

        [Fact]
        public void ValidatorFollowsTheFieldRules()
        {
            // Each row holds a rule, inputs it must accept and inputs it must reject; the null
            // among the rejected passwords means the rule must return false, not throw.
            foreach (var (rule, good, bad) in new (Func<string, bool>, string[], string[])[]
            {
                (Validator.ValidatePassword, new[] { "Secret12" }, new[] { "secret12", "SECRET12", "Secretxx", "Se1", null }),
                (Validator.ValidateName, new[] { "Pat Hill", "Jo" }, new[] { "P", "Pat1", "" }),
                (Validator.ValidateUsername, new[] { "miareads", "mia123" }, new[] { "mia", "mia.reads" }),
                (Validator.ValidateEmail, new[] { "a@b.example" }, new[] { "ab.example", "a@b" }),
                (Validator.ValidateEmailOrUsername, new[] { "a@b.example", "miareads" }, new[] { "a@b", "mia" }),
                (Validator.ValidateSchool, new[] { "Hill Primary" }, new[] { "Hill" }),
                (Validator.ValidateBirthYear, new[] { Year }, new[] { (DateTime.Now.Year + 1).ToString(), (DateTime.Now.Year - 19).ToString(), "abc" }),
                (Validator.ValidateAccessCode, new[] { "CLASS-MIA" }, new[] { "ABC" }),
                (Validator.ValidateAge, new[] { "7" }, new[] { "0", "19", "x" }),
            })
            {
                // The input is passed as the assertion message, so a failure names the value that
                // broke the rule.
                Assert.All(good, v => Assert.True(rule(v), v));
                Assert.All(bad, v => Assert.False(rule(v), v));
            }
        }

        [Fact]
        public void APasswordIsCheckedBeforeItsRepeatFieldWasEverShown()
        {
            // The repeat field's object is turned off before its components are added, so its
            // validator has never been on an active object when the linked password field is
            // checked.
            var again = new UnityEngine.GameObject("passwordAgain");
            again.SetActive(false);
            again.AddComponent<InputField>();
            var againCheck = again.AddComponent<Calrorio.App.UI.InputValidator>();
            var password = new UnityEngine.GameObject("password");
            password.AddComponent<InputField>();
            var check = password.AddComponent<Calrorio.App.UI.InputValidator>();
            check.mConnectedField = againCheck;
            // One frame lets the active password field's components start before its text is set.
            Host.RunFrames(1);
            password.GetComponent<InputField>().text = Password;
            // Submitting the password field runs its check through the link to the inactive repeat
            // field; the host must record no exception, and the password must still count as
            // valid.
            password.GetComponent<InputField>().OnSubmit(null);
            Assert.Empty(Host.Exceptions);
            Assert.True(check.IsValid);
        }

        /// <summary>Turns on the picker's toggles of the ids and presses its button, which succeeds.</summary>
        void Pick(ProcessSubmit picker, params string[] ids)
        {
            // The picker fills its toggles over frames; the wait ends once a toggle exists for
            // each id.
            Pump(() => Accounts.Toggles(picker, ids).Length == ids.Length);
            // Toggles is asked again after the wait, so the toggles now present are the ones
            // turned on.
            foreach (var t in Accounts.Toggles(picker, ids)) t.isOn = true;
            Assert.True(Press(picker));
        }

        [Fact]
        public void NewChildPicksAnAvatarThenTopicsAndReachesTheLibrary()
        {
            var child = NewChildOnTheAvatarPicker();
            // The avatar pick leads to TopicPickerReg, and the topic pick leads to the Library.
            Pick(ui.AvatarPick, "a2");
            Pump(() => Screen == "TopicPickerReg");
            Pick(ui.TopicPick, "t-animals", "t-space");
            Pump(() => Screen == "Library");

            // Logging out and back in as the child checks the avatar and topics on the user object
            // that the new login gives.
            Users.LogOut();
            Assert.Equal(LoginState.LoggedIn, Answer<LoginState>(cb => Users.Login(cb, child.username, Password)).state);
            var saved = (Child)Users.GetLoggedInUser();
            Assert.Equal("a2", saved.avatar.id);
            // The topics are sorted first, since their stored order is not part of the check.
            Assert.Equal(new[] { "t-animals", "t-space" }, saved.interestedTopics.OrderBy(t => t));
        }
    }
}
