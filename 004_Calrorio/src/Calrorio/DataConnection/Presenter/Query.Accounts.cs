/*
 * Adds the account-related request handlers to the partial static Query class: saving lexile test
 * results, logging in with a username or email or with an access code, password recovery, editing
 * and deleting child profiles, editing the active adult, logging out, and the avatar and topic
 * pickers. Most request handlers follow one pattern: create a response, read an optional
 * processEnded callback from the params dictionary, check the required keys and values, and on any
 * failure invoke that callback with an error code and return at once. On success they register one
 * of the response's own methods (OnSave, OnLogin, OnAvatarPick and so on) as the completion
 * callback and pass the data to DatabaseTables.userProvider, so the outcome reaches the caller
 * through that method rather than through the returned object. The two picker screen queries build
 * selectable item lists and mark the target child's current choices. ShelfBookComparer gives
 * id-based equality for ShelfBook values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Avatar = Calrorio.DataConnection.Model.Avatar;

namespace Calrorio.DataConnection.Presenter
{
    /** @brief All queries are included in this class */
    public static partial class Query
    {
        // Lexile Step

        [AttrPresenterQuery(acceptedParams = new string[] { "id", "ability", "uncertainty", "lexileTestDate" })]
        public static SendLexileResultsRequest SendLexileResultsReq(Dictionary<string, object> queryParams)
        {
            // Writes ability, uncertainty and test date onto a copy of the child named by id and
            // saves it through SaveChild; the outcome is reported through response.OnSaveLexile.
            Debug.Log("SendLexileResultsRequest query run:");
            SendLexileResultsRequest response = new SendLexileResultsRequest();
            // With no params there is no callback to notify, so the empty response comes back
            // silently.
            if (queryParams == null)
                return response;
            // processEnded is read before any check so that every later failure can be reported
            // through it; the explicit cast throws InvalidCastException if the stored value is not
            // an Action<UIModel, ProcessResponseCode>.
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            // All four result keys must be present; a missing one fails with the generic Error
            // code before any user lookup.
            if (!queryParams.ContainsKey("id") || !queryParams.ContainsKey("ability") || !queryParams.ContainsKey("uncertainty") || !queryParams.ContainsKey("lexileTestDate"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            var targetData = DatabaseTables.userProvider.GetUser((string)queryParams["id"]);
            // Only a Child carries the lexile fields, so an adult or an unknown id fails here.
            if (targetData == null || !(targetData is Child))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // The edits below are made on the object returned by Copy, not on the one GetUser
            // returned.
            targetData = targetData.Copy();
            // The id is written back onto the copy unchanged.
            if (queryParams["id"] == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            else
            {
                ((Child)targetData).id = (string)queryParams["id"];
            }
            // ability and uncertainty arrive as strings and go through Int32.Parse, which throws
            // FormatException for text such as "12.5" instead of producing an error code.
            if (queryParams["ability"] == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            else
            {
                ((Child)targetData).ability = Int32.Parse((string)queryParams["ability"]);
            }
            if (queryParams["uncertainty"] == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            else
            {
                ((Child)targetData).uncertaintity = Int32.Parse((string)queryParams["uncertainty"]);
            }
            // DateTime.Parse reads the date using the current culture's format rules.
            if (queryParams["lexileTestDate"] == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            else
            {
                ((Child)targetData).lexileTestDate = DateTime.Parse((string)queryParams["lexileTestDate"]);
            }

            // Adding to a null delegate leaves f equal to response.OnSaveLexile alone.
            Action<SavedState, long?> f = null;
            f += response.OnSaveLexile;
            // No new password is passed, and the final false matches the flag that
            // SaveChildRequest sets only when the username changed.
            DatabaseTables.userProvider.SaveChild((Child)targetData, null, f, false);
            return response;
        }

        // LOGIN/OUT

        [AttrPresenterQuery(acceptedParams = new string[] { "userName", "password" })]
        public static LoginRequest LoginRequest(Dictionary<string, object> queryParams)
        {
            // Checks the credential formats locally and only then starts a login through
            // userProvider.Login; the login state comes back through response.OnLogin.
            LoginRequest response = new LoginRequest();
            Debug.Log("LoginRequest query run");

            if (queryParams == null)
                return response;
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            if (!queryParams.ContainsKey("userName"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            if (!queryParams.ContainsKey("password"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            if (!Validator.ValidateUsername((string)queryParams["userName"]) && !Validator.ValidateEmail((string)queryParams["userName"]))
            {
                // Format failures are reported as ErrorLogin with server error code 500 applied
                // through ApplyServerErrorCode.
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorLogin).ApplyServerErrorCode(500));
                return response;
            }

            // The password is checked only for format here; whether it matches the account is left
            // to Login.
            if (!Validator.ValidatePassword((string)queryParams["password"]))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorLogin).ApplyServerErrorCode(500));
                return response;
            }

            Action<LoginState, long?> f = null;
            f += response.OnLogin;
            DatabaseTables.userProvider.Login(f, (string)queryParams["userName"], (string)queryParams["password"]);
            return response;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "accessCode" })]
        public static LoginCodeRequest LoginCodeRequest(Dictionary<string, object> queryParams)
        {
            // Logs in with a single access code in place of a username and password; the same
            // OnLogin handler receives the result.
            LoginCodeRequest response = new LoginCodeRequest();
            Debug.Log("LoginCodeRequest query run");

            if (queryParams == null)
                return response;
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            if (!queryParams.ContainsKey("accessCode"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            // A code that fails ValidateAccessCode is reported as ErrorLoginCode with server code
            // 500 and is never sent to LoginWithAccessToken.
            if (!Validator.ValidateAccessCode((string)queryParams["accessCode"]))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorLoginCode).ApplyServerErrorCode(500));
                return response;
            }

            Action<LoginState, long?> f = null;
            f += response.OnLogin;
            DatabaseTables.userProvider.LoginWithAccessToken(f, (string)queryParams["accessCode"]);
            return response;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "email" })]
        public static PasswordRecoveryRequest PasswordRecoveryRequest(Dictionary<string, object> queryParams)
        {
            // Starts password recovery for an email address; the state comes back through
            // response.OnRecovery.
            PasswordRecoveryRequest response = new PasswordRecoveryRequest();
            Debug.Log("PasswordRecoveryRequest query run");

            if (queryParams == null)
                return response;
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            if (!queryParams.ContainsKey("email"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            // Only the email form is accepted here, while login also accepts a plain username.
            if (!Validator.ValidateEmail((string)queryParams["email"]))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorPasswordRecovery).ApplyServerErrorCode(500));
                return response;
            }

            Action<RecoveryState, long?> f = null;
            f += response.OnRecovery;
            DatabaseTables.userProvider.PasswordRecovery(f, (string)queryParams["email"]);
            return response;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "targetUserId", "name", "username", "birthYear", "newPassword" })]
        public static SaveChildRequest SaveChildRequest(Dictionary<string, object> queryParams)
        {
            // Validates name, username, optional new password and birth year in that order,
            // applies them to a copy of the child, and saves it; the first failing field decides
            // the error code returned.
            SaveChildRequest response = new SaveChildRequest();
            Debug.Log("SaveChildRequest query run");

            if (queryParams == null)
                return response;
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            if (!queryParams.ContainsKey("targetUserId"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            var targetData = DatabaseTables.userProvider.GetUser((string)queryParams["targetUserId"]);
            // The username is captured from the looked-up user before any edit, so it can be
            // compared with the new one at the save; the null-conditional access covers an unknown
            // id.
            string oldUsername = targetData?.username;

            if (targetData == null || !(targetData is Child))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // From here on every edit goes to the copy returned by Copy.
            targetData = targetData.Copy();

            if (!queryParams.ContainsKey("name"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // A missing key gives the generic Error, while a present but invalid value gives a
            // field-specific code such as ErrorSaveChildFieldName, so the UI can tell which field
            // failed.
            if (!Validator.ValidateName((string)queryParams["name"]))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveChildFieldName));
                return response;
            }
            ((Child)targetData).name = (string)queryParams["name"];
            Debug.Log("SaveChildRequest query run: name set to " + ((Child)targetData).GetName());

            if (!queryParams.ContainsKey("username"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            if (!Validator.ValidateUsername((string)queryParams["username"]))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveChildFieldUsername));
                return response;
            }
            ((Child)targetData).username = (string)queryParams["username"];
            Debug.Log("SaveChildRequest query run: username set to " + ((Child)targetData).username);

            // newPassword stays null unless a non-empty value is supplied, which keeps the child's
            // current password.
            string newPassword = null;
            // The key itself is required even when no password change is wanted; the caller sends
            // null or "" in that case.
            if (!queryParams.ContainsKey("newPassword"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // Only a non-empty value is validated and forwarded; null and "" both skip validation.
            if (queryParams["newPassword"] != null && (string)queryParams["newPassword"] != "")
            {
                if (!Validator.ValidatePassword((string)queryParams["newPassword"]))
                {
                    response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveChildFieldPassword));
                    return response;
                }
                newPassword = (string)queryParams["newPassword"];
                Debug.Log("SaveChildRequest query run: newPassword set");
            }


            if (!queryParams.ContainsKey("birthYear"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // The birth year string is validated before parsing, so the parse below works on text
            // the validator already accepted.
            if (!Validator.ValidateBirthYear((string)queryParams["birthYear"]))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveChildFieldBirthYear));
                return response;
            }
            // TryParse writes defYearVal in both outcomes, setting it to 0 on failure, so the
            // starting value only mirrors the fallback used in the else branch.
            int defYearVal = DateTime.Now.Year - 3;
            if (Int32.TryParse((string)queryParams["birthYear"], out defYearVal))
            {
                ((Child)targetData).birthyear = defYearVal;
            }
            else
            {
                ((Child)targetData).birthyear = DateTime.Now.Year - 3;
            }

            // Age is the plain difference of calendar years, ignoring month and day; a birth year
            // three years before the current one gives age 3.
            int age = DateTime.Now.Year - defYearVal;
            ((Child)targetData).age = age;

            Action<SavedState, long?> f = null;
            f += response.OnSave;
            // The last argument is true only when the username changed, for example from "sam" to
            // "sam2"; newPassword is null when no change was requested.
            DatabaseTables.userProvider.SaveChild((Child)targetData, newPassword, f, oldUsername != targetData.username);
            return response;
        }

        [AttrPresenterQuery()]
        public static DeleteChildRequest DeleteChildRequest(Dictionary<string, object> queryParams)
        {
            // The child to delete comes from DeleteChild.currentChild rather than from the params,
            // so that must be set before this query runs; the result arrives through
            // response.OnDelete.
            DeleteChildRequest response = new DeleteChildRequest();
            Debug.Log("DeleteChildRequest query run");

            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            var targetData = DeleteChild.currentChild;
            // Deleting is limited to Child users; a null current child ends with the generic Error
            // code.
            if (targetData == null || !(targetData is Child))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            Action<DeleteState, long?> f = null;
            f += response.OnDelete;
            // Only the child's id is handed to DeleteChild.
            DatabaseTables.userProvider.DeleteChild(targetData.id, f);
            Debug.Log("DeleteChildRequest query run: target id: " + targetData.id);
            return response;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "targetData", "name", "oldPassword", "newPassword" })]
        public static SaveAdultRequest SaveAdultRequest(Dictionary<string, object> queryParams)
        {
            // Changes either the name or the password of the active non-child user; the targetData
            // param picks which one, and the other field is left alone.
            SaveAdultRequest response = new SaveAdultRequest();
            Debug.Log("SaveAdultRequest query run");

            if (queryParams == null)
                return response;
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            if (!queryParams.ContainsKey("targetData"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            string targetData = "";
            // The switch lets through only the two supported values, "name" and "newPassword"; any
            // other value such as "email" leaves targetData empty and fails below.
            switch ((string)queryParams["targetData"])
            {
                case "name":
                    targetData = (string)queryParams["targetData"];
                    break;
                case "newPassword":
                    targetData = (string)queryParams["targetData"];
                    break;
            }

            if (targetData == "")
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            var user = DatabaseTables.userProvider.GetActiveUser();
            // The active user must exist and must not be a Child; child profiles are edited
            // through SaveChildRequest.
            if (user == null || user is Child)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // Edits are made on the object returned by Copy.
            user = user.Copy();

            string oldPassword = null;
            string newPassword = null;

            switch (targetData)
            {
                case "name":
                    if (!queryParams.ContainsKey("name"))
                    {
                        response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                        return response;
                    }
                    if (!Validator.ValidateName((string)queryParams["name"]))
                    {
                        response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveAdultFieldName));
                        return response;
                    }
                    user.name = (string)queryParams["name"];
                    Debug.Log("SaveAdultRequest query run: name set to " + user.GetName());
                    break;
                case "newPassword":
                    // isPassword is set before the checks, so failure responses on this path carry
                    // it as well.
                    response.isPassword = true;
                    // A password change needs both the new and the old password keys.
                    if (!queryParams.ContainsKey("newPassword") || !queryParams.ContainsKey("oldPassword"))
                    {
                        response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                        return response;
                    }
                    if (!Validator.ValidatePassword((string)queryParams["newPassword"]))
                    {
                        response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveAdultFieldNewPassword));
                        return response;
                    }
                    // Both passwords are checked only for format; matching the old one against the
                    // account is left to SaveMe.
                    if (!Validator.ValidatePassword((string)queryParams["oldPassword"]))
                    {
                        response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveAdultFieldOldPassword));
                        return response;
                    }
                    newPassword = (string)queryParams["newPassword"];
                    oldPassword = (string)queryParams["oldPassword"];
                    Debug.Log("SaveAdultRequest query run: newPassword and oldPassword set");
                    break;
            }

            // For a name change both passwords stay null when passed to SaveMe.
            Action<SavedState, long?> f = null;
            f += response.OnSave;
            DatabaseTables.userProvider.SaveMe(user, newPassword, oldPassword, f);
            return response;
        }

        [AttrPresenterQuery()]
        public static EmptyResult LoginScreen(Dictionary<string, object> queryParams)
        {
            // Opening the login screen logs the current user out through userProvider.LogOut; the
            // returned EmptyResult carries no data.
            EmptyResult response = new EmptyResult();
            Debug.Log("LoginScreen query run");
            DatabaseTables.userProvider.LogOut();
            return response;
        }

        // AVATAR PICKER SCREEN

        [AttrPresenterQuery]
        public static AvatarPickerItems AvatarPicker(Dictionary<string, object> queryParams)
        {
            // Builds the avatar list for the child held in
            // CustomScripts.AvatarPicker.currentChild, passing an empty id when none is set, and
            // marks that child's current avatar as selected.
            AvatarPickerItems response = new AvatarPickerItems();

            User targetUser = GetDashboardTargetUserByParam(CustomScripts.AvatarPicker.currentChild == null ? "" : CustomScripts.AvatarPicker.currentChild.id);
            // Avatars are fetched for the current translation language; a null array leaves the
            // item list empty.
            Avatar[] avatars = DatabaseTables.avatarTable.GetAll(TranslationManager.GetLang());
            if (avatars != null)
            {
                foreach (Avatar avatar in avatars)
                {
                    AvatarPickerItem customAvatarItem = new AvatarPickerItem()
                    {
                        image = new DynamicImage(avatar.mediaUrls, false, true)
                    };

                    // Selection is matched by avatar id, so at most the entries whose id equals
                    // the user's avatar id are marked.
                    if (targetUser != null && targetUser.avatar != null && targetUser.avatar.id == avatar.id)
                        customAvatarItem.selected = true;

                    customAvatarItem.id = avatar.id;
                    response.items.Add(customAvatarItem);
                }
            }


            if (targetUser != null)
            {
                // The greeting joins the avatar_hi text, the name with trailing spaces removed, "!
                // " and the prompt; a name "Sam " gives "<avatar_hi> Sam! <avatar_please_select>".
                response.pleaseSelect = TranslationManager._GetTranslation("avatar_hi") + " " + targetUser.GetName().TrimEnd(' ') + "! " + TranslationManager._GetTranslation("avatar_please_select");
                // Same greeting built with the registration prompt key avatar_please_select_reg.
                response.pleaseSelectReg = TranslationManager._GetTranslation("avatar_hi") + " " + targetUser.GetName().TrimEnd(' ') + "! " + TranslationManager._GetTranslation("avatar_please_select_reg");
                // targetUserId is set only when a target user was found, so the picker request can
                // send it back as childId.
                response.targetUserId = targetUser.id;
            }

            return response;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "childId", "selectedIds" })]
        public static AvatarPickerRequest AvatarPickerRequest(Dictionary<string, object> queryParams)
        {
            // Dashboard entry point; the shared body below does the work and only the picker type
            // differs.
            return AvatarPickerRequestBase(queryParams, Calrorio.DataConnection.Presenter.AvatarPickerRequest.PickerType.Dashboard);
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "childId", "selectedIds" })]
        public static AvatarPickerRequest AvatarPickerOnboardingRequest(Dictionary<string, object> queryParams)
        {
            // Onboarding entry point; identical to the dashboard one apart from the picker type
            // stored on the response.
            return AvatarPickerRequestBase(queryParams, Calrorio.DataConnection.Presenter.AvatarPickerRequest.PickerType.Onboarding);
        }

        /// <summary>
        /// Saves the first selected avatar id on a copy of the target child; the response's
        /// pickerType tells its OnAvatarPick handler which flow the pick came from.
        /// </summary>
        private static AvatarPickerRequest AvatarPickerRequestBase(Dictionary<string, object> queryParams, Calrorio.DataConnection.Presenter.AvatarPickerRequest.PickerType pickerType)
        {
            AvatarPickerRequest response = new AvatarPickerRequest();
            response.pickerType = pickerType;
            Debug.Log("AvatarPickerRequest query run");

            if (queryParams == null)
                return response;
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            //if we don't have the param we request fail
            if (!queryParams.ContainsKey("selectedIds") || !queryParams.ContainsKey("childId"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            //Get data from the interface
            var targetUser = GetDashboardTargetUserByParam((string)queryParams["childId"]);
            // The child is resolved through GetDashboardTargetUserByParam from the childId param;
            // an unknown id fails with Error.
            if (targetUser == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // The copy is taken before the type check, and only a Child may change its avatar
            // here.
            targetUser = targetUser.Copy();
            if (!(targetUser is Child))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            // The cast throws InvalidCastException if the value is not a List<string>; a stored
            // null passes the cast and is caught just below.
            List<string> selectedIds = (List<string>)queryParams["selectedIds"];
            if (selectedIds == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // An empty selection is treated as a failure, not as clearing the avatar.
            if (selectedIds.Count <= 0)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            Action<SavedState, long?> onSaved = null;
            onSaved += response.OnAvatarPick;
            // Only the first selected id is used, and the new Avatar object carries nothing but
            // that id.
            targetUser.avatar = new Avatar() { id = selectedIds[0] };

            // This compares the id with the logged-in user's id. When they are the same user
            // the save goes through SaveMe, otherwise through SaveChild.
            if (DatabaseTables.userProvider.GetLoggedInUser()?.id == targetUser.id)
                DatabaseTables.userProvider.SaveMe((Child)targetUser, null, null, onSaved);
            else
                DatabaseTables.userProvider.SaveChild((Child)targetUser, null, onSaved, false);

            // The response is returned right after the save is started; OnAvatarPick reports the
            // saved state.
            return response;
        }

        // TOPIC PICKER SCREEN

        [AttrPresenterQuery]
        public static TopicPickerItems TopicPicker(Dictionary<string, object> queryParams)
        {
            // Builds the topic list from the terms of the configured topic taxonomy and marks the
            // ones the child in CustomScripts.TopicPicker.currentChild is already interested in.
            TopicPickerItems response = new TopicPickerItems();

            User targetUser = GetDashboardTargetUserByParam(CustomScripts.TopicPicker.currentChild == null ? "" : CustomScripts.TopicPicker.currentChild.id);
            // The config row keyed "topic_taxonomy_id" holds, in its value, the taxonomy whose
            // terms are offered as topics.
            ConfigData topicTaxonomyId = DatabaseTables.configDataTable.SelectItem<int>(c => c.key == "topic_taxonomy_id", null, TranslationManager.GetLang());
            // Without that config row the response is returned with no items and no targetUserId.
            if (topicTaxonomyId == null || topicTaxonomyId.key == null || topicTaxonomyId.key == "") return response;

            // Terms are selected whose taxonomyId equals the config value, in the current
            // translation language.
            Term[] terms = DatabaseTables.termTable.SelectItems<int>(t => (t.taxonomyId == topicTaxonomyId.value), null, TranslationManager.GetLang());
            if (terms != null)
            {
                foreach (Term term in terms)
                {
                    TopicPickerItem customTopicItem = new TopicPickerItem()
                    {
                        image = new DynamicImage(term.imageUrls, false, false),
                        title = term.title
                    };

                    // The target user is cast to Child with no type check before reading its
                    // interests.
                    if (targetUser != null)
                    {
                        Child currentChild = (Child)targetUser;
                        // interestedTopics may be null, in which case nothing is marked selected;
                        // otherwise a term is marked when its id is in the array.
                        if (currentChild.interestedTopics != null && currentChild.interestedTopics.Contains(term.id))
                            customTopicItem.selected = true;
                    }

                    customTopicItem.id = term.id;
                    response.items.Add(customTopicItem);
                }
            }

            if (targetUser != null)
            {
                // targetUserId is sent back later as childId when the selection is saved.
                response.targetUserId = targetUser.id;
            }

            return response;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "childId", "selectedIds" })]
        public static TopicPickerRequest TopicPickerRequest(Dictionary<string, object> queryParams)
        {
            // Dashboard entry point; only the picker type differs from the onboarding one.
            return TopicPickerRequestBase(queryParams, Calrorio.DataConnection.Presenter.TopicPickerRequest.PickerType.Dashboard);
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "childId", "selectedIds" })]
        public static TopicPickerRequest TopicPickerOnboardingRequest(Dictionary<string, object> queryParams)
        {
            // Onboarding entry point sharing the same body.
            return TopicPickerRequestBase(queryParams, Calrorio.DataConnection.Presenter.TopicPickerRequest.PickerType.Onboarding);
        }
        /// <summary>
        /// Same flow as AvatarPickerRequestBase, but the whole selection is stored and the result
        /// goes through OnTopicPick.
        /// </summary>
        public static TopicPickerRequest TopicPickerRequestBase(Dictionary<string, object> queryParams, Calrorio.DataConnection.Presenter.TopicPickerRequest.PickerType pickerType)
        {
            TopicPickerRequest response = new TopicPickerRequest();
            response.pickerType = pickerType;
            Debug.Log("TopicPickerRequest query run");

            if (queryParams == null)
                return response;
            if (queryParams.ContainsKey("processEnded"))
                response.processEnded = (Action<UIModel, ProcessResponseCode>)queryParams["processEnded"];

            //if we don't have the param we request fail
            if (!queryParams.ContainsKey("selectedIds") || !queryParams.ContainsKey("childId"))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            //Get data from the interface

            var targetUser = GetDashboardTargetUserByParam((string)queryParams["childId"]);
            // The child is resolved from the childId param; an unknown id fails with Error.
            if (targetUser == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // The copy is taken first, then only a Child is accepted.
            targetUser = targetUser.Copy();
            if (!(targetUser is Child))
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            // A non-List<string> value makes this cast throw; null is caught just below.
            List<string> selectedIds = (List<string>)queryParams["selectedIds"];
            if (selectedIds == null)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }
            // An empty selection is rejected, so a child cannot be saved with no topics through
            // this path.
            if (selectedIds.Count <= 0)
            {
                response.processEnded?.Invoke(response, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return response;
            }

            Action<SavedState, long?> onSaved = null;
            // OnTopicPick receives the saved state together with the pickerType set above.
            onSaved += response.OnTopicPick;
            ((Child)targetUser).interestedTopics = selectedIds.ToArray();

            if (DatabaseTables.userProvider.GetLoggedInUser()?.id == targetUser.id)
                DatabaseTables.userProvider.SaveMe((Child)targetUser, null, null, onSaved);
            else
                DatabaseTables.userProvider.SaveChild((Child)targetUser, null, onSaved, false);
            // The response is returned as soon as the save has been started.
            return response;
        }
        /// <summary>
        /// Treats two ShelfBook objects as equal when their ids match, for use with LINQ or
        /// hash-based collections that take an IEqualityComparer.
        /// </summary>
        public class ShelfBookComparer : IEqualityComparer<ShelfBook>
        {
            public bool Equals(ShelfBook x, ShelfBook y)
            {
                // The same reference, including two nulls, counts as equal.
                if (object.ReferenceEquals(x, y)) return true;

                if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                    return false;

                // Books compare by id alone, so two books with null ids are equal.
                return x.id == y.id;
            }

            public int GetHashCode(ShelfBook shelfBook)
            {
                // A null book hashes to 0, keeping GetHashCode consistent with Equals for nulls.
                if (object.ReferenceEquals(shelfBook, null)) return 0;

                // Equality is by id, so the hash follows the id alone; a null id hashes to 0.
                return shelfBook.id?.GetHashCode() ?? 0;
            }
        }
    }
}
