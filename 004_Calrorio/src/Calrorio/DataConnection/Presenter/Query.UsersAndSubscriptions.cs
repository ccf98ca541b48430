using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter.CustomScripts;
using UnityEngine;




namespace Calrorio.DataConnection.Presenter {
    public static partial class Query {

        [AttrPresenterQuery]
        public static NewBookAssigment NewBookAssignments(Dictionary<string, object> queryParams) {
            var r = new NewBookAssigment();
            var newAssignmentsNotifications = LibraryNewAssignmentsCheck.GetNewAssignmentNotifications();
            if (newAssignmentsNotifications == null) return r;
            if (newAssignmentsNotifications.Count <= 0) return r;
            var assigners = "";
            var assignerNames = newAssignmentsNotifications.GroupBy(g => g.assigner).Select(s => s.FirstOrDefault()?.assigner??"").ToArray();
            if (assignerNames.Length == 1) {
                assigners = assignerNames[0];
            } else if (assignerNames.Length == 2) {
                assigners = assignerNames[0] + " " +  TranslationManager._GetTranslation("and") + " " + assignerNames[1];
            } else {
                assigners = assignerNames[0] + " " +  TranslationManager._GetTranslation("and_others");
            }

            var assignedBookTitles = new List<string>();
            var bookIds = newAssignmentsNotifications.GroupBy(b => b.link).Select(s => s.FirstOrDefault()?.link??"").Where(l => l.StartsWith("book://")).Select(a => a.Replace("book://", "")).ToArray();

            if (bookIds != null && bookIds.Length > 0) {
                var j = 0;
                foreach (var bookId in bookIds) {
                    var book = DatabaseTables.bookTable.SelectItem(b => b.id == bookId); 
                    if (book == null) continue;
                    if (j == 0) { r.items.Add(ConvertBookToShelfBook(book, true)); }
                    
                    assignedBookTitles.Add(book.title);
                    j++;
                }

                r.hasMore = j > 1;
            }

            var assignedBooksText = "";
            if (assignedBookTitles.Count == 1) {
                assignedBooksText = "'" + assignedBookTitles[0] +  "'.";
            } else if (assignedBookTitles.Count == 2) {
                assignedBooksText = "'" + assignedBookTitles[0] + "' " +  TranslationManager._GetTranslation("and") + " '" + assignedBookTitles[1] + "'.";
            } else if (assignedBookTitles.Count > 2) {
                assignedBooksText = "'" + assignedBookTitles[0] + "', '" + assignedBookTitles[1] + "' " +  TranslationManager._GetTranslation("more") +  ".";
            }
            
            r.assignMessage = assigners + " " +  TranslationManager._GetTranslation("assigned_you") + " " + assignedBooksText;

            LibraryNewAssignmentsCheck.SetNewAssignmentNotificationsToReceived();
            return r;
        }
        
        public static DateTime GetNow() {
            return DateTime.UtcNow;
        }
        
        public static bool HasSchoolSubscription(User user) {
            if (user == null) return false;
            if (user is Teacher t && t.schoolSubscriptionExpirationTime.HasValue && t.hasSchoolSubscription.HasValue) {
                return t.hasSchoolSubscription.Value && t.schoolSubscriptionExpirationTime.Value > GetNow();
            } 
            
            if (user is Child ch && ch.schoolSubscriptionExpirationTime.HasValue && ch.hasSchoolSubscription.HasValue) {
                return ch.hasSchoolSubscription.Value && ch.schoolSubscriptionExpirationTime.Value > GetNow();
            }

            return false;
        }
        
        public static bool HasAppSubscription(User user, SubscriptionPackage subscriptionPackage = null) {
            if (user == null) return false;
            var subscription = user.subscription;
            if (subscription == null) return false;
            var expirationTime = subscription.expirationTime;
            if (subscriptionPackage != null && subscription.subscriptionPackage.id != subscriptionPackage.id) {
                return false;
            }

            return subscription.expirationTime > GetNow();
        }
        
        [AttrPresenterQuery]
        public static SubscriptionPackages SubscriptionPackages(Dictionary<string, object> queryParams) {
            var r = new SubscriptionPackages();
            var user = DatabaseTables.userProvider.GetLoggedInUser();
            if (user == null || user != DatabaseTables.userProvider.GetActiveUser()) return r;
            if (user is not Teacher && user is not Adult) return r;
            if (user is Teacher teacher) {
                if (!teacher.trialStarted.HasValue) { r.canStartSchoolTrial = true;}
                else { if (HasSchoolSubscription(teacher)) { r.canStartSchoolTrial = false;} else {r.canStartSchoolTrial = !teacher.trialStarted.Value;} }
            }
            
            if (HasAppSubscription(user)) { r.hasAppSubscription = true;}
            
            var subscriptionPackages = DatabaseTables.subscriptionPackagesTable.GetAll();
            if (subscriptionPackages == null) return r;
            foreach (var subscriptionPackage in subscriptionPackages) {
                var item = new SubscriptionPackageItem();
                item.appStoreId = subscriptionPackage.appStoreId;
                item.googlePlayId = subscriptionPackage.googlePlayId;
                item.description = subscriptionPackage.description;
                item.duration = subscriptionPackage.duration;
                item.id = subscriptionPackage.id;
                item.title = subscriptionPackage.title;
                item.canStart = !HasAppSubscription(user, subscriptionPackage);
                if (subscriptionPackage.imageUrls != null) {
                    item.image = new DynamicImage(subscriptionPackage.imageUrls, false, false);
                }
                r.items.Add(item);
            }

            return r;
        }
        
        [AttrPresenterQuery]
        public static ActiveUserSubscription ActiveUserSubscription(Dictionary<string, object> queryParams) {
            var r = new ActiveUserSubscription();
            var user = DatabaseTables.userProvider.GetActiveUser();
            if (user is not Teacher && user is not Adult) return r;
            if (user is Teacher teacher) {
                r.schoolTrialStartable = !teacher.trialStarted.HasValue || !teacher.trialStarted.Value;
                if (HasSchoolSubscription(teacher)) {
                    r.schoolTrialDetails = TranslationManager._GetTranslation("trial_active_school_subscription");
                } else if (r.schoolTrialStartable) {
                    r.schoolTrialDetails = TranslationManager._GetTranslation("trial_not_started");
                } else {
                    r.schoolTrialDetails = TranslationManager._GetTranslation("trial_started");
                }
            }
            
            if (!HasAppSubscription(user)) {
                return r;
            }
            
            r.title = user.subscription.subscriptionPackage.title;
            r.subscriptionPackageId = user.subscription.subscriptionPackage.id;
            r.expirationText = TranslationManager._GetTranslation("expiration_time") + ":";
            r.expirationValue = user.subscription.expirationTime.ToString("d MMM yyyy", CultureInfo.CreateSpecificCulture("en-US"));
            return r;
        }

        [AttrPresenterQuery]
        public static StartTrialRequest StartTrialReq(Dictionary<string, object> queryParams) {
            var request = new StartTrialRequest();
            Debug.Log("StartTrialRequest query run");
            var user = DatabaseTables.userProvider.GetLoggedInUser(); 
            if (user is not Teacher) return request;

            if (queryParams == null) return request;
            if (queryParams.ContainsKey("processEnded")) { request.processEnded = (Action<UIModel, ProcessResponseCode>) queryParams["processEnded"];}

            Action<TrialStartState, ErrorCode?> s = null;
            s += request.OnStartTrial;
            DatabaseTables.subscription.StartTrial(s);

            var logDataObject = new CustomAPI.TeacherTrialLog() {
                client_secret = CustomAPI.ClientSecret,
                email = DatabaseTables.userProvider.GetActiveUser().username,
                name = DatabaseTables.userProvider.GetActiveUser().name,
            };
            
            if (DatabaseTables.userProvider.GetActiveUser() is Teacher t) {
                logDataObject.school = t.schoolName;
            }
            
            var l = JsonUtility.ToJson(logDataObject);
            CustomAPI customAPI = new CustomAPI();
            customAPI.APIUri = CustomAPI.TeacherTrialLogUri;
            customAPI.body = l;
            customAPI.Send();

            return request;
        }
        
        public static bool UserIsTeacherOrParent(User user) {
            return user != null && (user is Adult || user is Teacher);
        }
        public static string GetMonogram(string name) {
            var m = name.Split(' ').Take(3).ToList();
            for (int i = 0; i < m.Count; i++) {
                if (m[i].Length > 0) {
                    m[i] = m[i][0].ToString().ToUpper();   
                } else {
                    m[i] = "";
                }
            }
            return String.Join("", m);
        }

        public static bool OnIosOrAndroid() {
            #if UNITY_EDITOR
            return false;
            #endif
            
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                return true;
            }

            return false;
        }
        
        public static bool OnIos() {
            #if UNITY_EDITOR
            return false;
            #endif
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return true;
            }

            return false;
        }
        
        public static bool OnUWP() {
            #if UNITY_EDITOR
            return false;
            #endif
            if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86) {
                return true;
            }

            return false;
        }
        
        public static int ConvertAbilityToLevel(int? ability, DateTime? lexileTestDate) {
            var r = 1;
            if (!ability.HasValue) return r;
            var steps = DatabaseTables.configDataTable.GetIntArray("lexile_score_steps");
            for (int l = 0; l < steps.Length; l++ ) {
                if (steps[l] < ability.GetValueOrDefault() && ability != null) {
                    r = l + 2;
                }
            }

            return r;
        }
        
        public static UserBase GetUser(User user) {
            var r = new UserBase();
            r.name = TranslationManager._GetTranslation("not_registered");
            r.monogram = TranslationManager._GetTranslation("me");
            r.onIosOrAndroid = OnIosOrAndroid();
            r.onIos = OnIos();
            r.onUWP = OnUWP();

            if (user == null) return r;
            r.loggedIn = true;
            
            
            if (user is Child) {
                r.child = true;
                Child ch = user as Child;
                if (ch.avatar != null) {
                    Avatar avatar = DatabaseTables.avatarTable.GetById(ch.avatar.id, TranslationManager.GetLang());
                    if(avatar != null && avatar.mediaUrls.optimal != null && avatar.mediaUrls.optimal != ""){
                        r.avatarImage = new DynamicImage(avatar.mediaUrls, false, true);
                        r.hasAvatar = true;
                    }
                }

                if (ch.ability.HasValue) {
                    r.ability = ch.ability.ToString();
                }

                if (ch.lexileTestDate.HasValue) {
                    r.lexileTestDateTime = ch.lexileTestDate.ToString();
                    if (ch.uncertaintity.HasValue) {
                        r.uncertainty = ch.uncertaintity.ToString();
                    }
                }
            }else if (user is Teacher) {
                r.teacher = true;
            }else {
                r.adult = true;
            }
            
            r.hasChildren = false;
            r.canAddChild = false; 
            if (user is Teacher || user is Adult) {
                r.canAddChild = true;
                var myChildren = DatabaseTables.userProvider.GetMyChildren().ToArray();
                if (myChildren.Length > 0) {
                    r.hasChildren = true;
                }

                if (myChildren.Length >= 3) {
                    r.canAddChild = false;
                }
                
                r.email = user.username;
            }

            r.username = user.username;
            r.name = user.GetName();
            r.monogram = GetMonogram(user.GetName());
            r.id = user.id;
            r.hasAppSubscription = HasAppSubscription(user);
            r.hasSchoolSubscription = HasSchoolSubscription(user);
            r.subscribed = HasAppSubscription(user) || HasSchoolSubscription(user);
            r.dailyGoalPercentage = 0f;
            r.tokens = 0;
            r.dayStreak = 0;
            r.canRestore = !HasAppSubscription(user) && IAPManager.HasIAPSubscription;

            if (user is Child) {
                var statistics = DatabaseTables.statisticsProvider.GetStatistics(user.id);
                if (statistics != null) {
                    r.tokens = statistics.totalTokenCount;
                    r.rewardTokens = statistics.rewardTokens;
                    r.dailyGoalPercentage = Mathf.Clamp01(statistics.todayReadTime / StatisticProvider.StreakTime);
                    r.dayStreak = statistics.currentStreak;
                }
            }            
            
            return r;
        }
        
        [AttrPresenterQuery]
        public static UserBase ActiveUser(Dictionary<string, object> queryParams) {
            Debug.Log("ActiveUser query run:");
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            return GetUser(activeUser);
        }

        [AttrPresenterQuery]
        public static UserBase LoggedInUser(Dictionary<string, object> queryParams) {
            Debug.Log("LoggedInUser query run:");
            var loggedInUser = DatabaseTables.userProvider.GetLoggedInUser();
            return GetUser(loggedInUser);
        }
         

        

        private static Profile CreateProfileFromUser(User user) {
            var r = new Profile();
            if (user == null) {
                r.name = TranslationManager._GetTranslation("not_registered");
                r.monogram = TranslationManager._GetTranslation("me");
                r.adult = true;
                r.hasAvatar = false;
                r.typeText = "parent";
                return r;
            }
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            if (activeUser == user) {r.active = true; }

            if (Dashboard.currentChild != null) {
                if (user.id == Dashboard.currentChild.id) {
                    r.dashboardActive = true;
                }
            }
           
            r.canEditPassword = true;

            if (user is Child child) {
                r.child = true;
                if (child.avatar != null && child.avatar.mediaUrls != null && child.avatar.mediaUrls.optimal != null && child.avatar.mediaUrls.optimal != "") {
                    r.avatarImage = new DynamicImage(child.avatar.mediaUrls, false, true);
                    r.hasAvatar = true;
                }

                int lvl = ConvertAbilityToLevel(child.ability, child.lexileTestDate);
                r.level = lvl.ToString();
                r.lexileTestPassed = child.ability.HasValue;
                r.lexile = r.lexileTestPassed ? child.ability.Value + "L" : TranslationManager._GetTranslation("data_not_available");
                if (r.lexileTestPassed) {
                    r.lexileInfoText = user.GetName() + TranslationManager._GetTranslation("is_a") + child.ability.Value + TranslationManager._GetTranslation("level_lexile_learner");
                } else {r.lexileInfoText = TranslationManager._GetTranslation("lexile_learner_level_text");}
                
                r.typeText = "";
                if (DatabaseTables.userProvider.GetLoggedInUser() != activeUser) {
                    r.canEditPassword = false;
                }

                if (child.birthyear.HasValue) {
                    r.birthYear = child.birthyear.Value.ToString();
                } else if (child.age.HasValue) {
                    r.birthYear = (DateTime.Now.Year - child.age.Value).ToString();
                } else {
                    r.birthYear = DateTime.Now.Year.ToString();
                }

            } else if (user is Teacher) {
                r.teacher = true;
                r.typeText = TranslationManager._GetTranslation("teacher");
            } else {
                r.adult = true;
                r.typeText = TranslationManager._GetTranslation("parent");
            }
            r.name = user.GetName();
            r.username = user.username;
            r.monogram = GetMonogram(user.GetName());
            r.isMainProfile = false;
            r.id = user.id;
            return r;
        }

        [AttrPresenterQuery]
        public static ProfileSelector ProfileSelector(Dictionary<string, object> queryParams) {
            Debug.Log("ProfileSelector query run:");
            var r = new ProfileSelector();

            var loggedInUser = DatabaseTables.userProvider.GetLoggedInUser();
            var mainUser = CreateProfileFromUser(loggedInUser);
            mainUser.isMainProfile = true;
            r.items.Add(mainUser);
            if (loggedInUser == null) return r;
            if (loggedInUser is Child) return r;
            r.canAddChild = true;
            var children = DatabaseTables.userProvider.GetMyChildren();  
            if (children == null) return r;
            if (children.Count() > 0) {
                
                foreach (var child in children) {
                    r.items.Add(CreateProfileFromUser(child));
                }    
            }
            
            return r;
        }

        [AttrPresenterQuery(acceptedParams = new string[] {"type"})]
        public static RegisterAdultType RegisterAdultType(Dictionary<string, object> queryParams) {
            Debug.Log("RegisterAdultType query run:");
            var r = new RegisterAdultType();
            r.userType = "Adult";
            if (queryParams != null && queryParams.ContainsKey("type")) {
                if ((string) queryParams["type"] == "Teacher") {
                    r.userType = "Teacher";
                }
                
                if ((string) queryParams["type"] == "Child") {
                    r.userType = "Child";
                }
                
                if ((string) queryParams["type"] == "Adult") {
                    r.userType = "Adult";
                }
            }

            r.isTeacher = r.userType == "Teacher";

            return r;
        }


        

        [AttrPresenterQuery(acceptedParams = new string[] {"email", "password", "passwordAgain", "name", "type", "school"})]
        public static RegisterAdultRequest RegisterAdultReq(Dictionary<string, object> queryParams) {
            Debug.Log("RegisterAdult query run:");
            var request = new RegisterAdultRequest();
            
            if (queryParams == null) return request;
            if (queryParams.ContainsKey("processEnded")) { request.processEnded = (Action<UIModel, ProcessResponseCode>) queryParams["processEnded"];}

            if (!queryParams.ContainsKey("email") || !queryParams.ContainsKey("password") || !queryParams.ContainsKey("name") || !queryParams.ContainsKey("type")) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return request;
            }

            if (!Validator.ValidateName((string) queryParams["name"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegAdultFieldName));
                return request;
            }
            if (!Validator.ValidateEmail((string) queryParams["email"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegAdultFieldEmail));
                return request;
            }
            
            if (!Validator.ValidatePassword((string) queryParams["password"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegAdultFieldPassword));
                return request;
            }

            if ((string) queryParams["type"] == "Teacher" && !Validator.ValidateSchool((string) queryParams["school"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegAdultFieldSchool));
                return request;
            }

            Action<RegisteredState, long?> callback = null;
            User u = null;
            Debug.Log("RegisterAdult query User type:" + (string) queryParams["type"]);
            if ((string) queryParams["type"] == "Teacher") {
                u = new Teacher();
                u.type = "Teacher";
                ((Teacher)u).schoolName = (string) queryParams["school"];
            } else

            {
                u = new Adult();
                u.type = "Adult";
            }

            u.username = (string) queryParams["email"];
            u.name = (string) queryParams["name"];
            ((Adult) u).privacyPolicyAccepted = true;
            request.sentUser = u;
            request.sentPassword = (string) queryParams["password"];
            callback += request.OnRegister;
            DatabaseTables.userProvider.RegisterAdult(request.sentUser, request.sentPassword, callback);
            return request;
        }
        
        [AttrPresenterQuery(acceptedParams = new string[] {"username", "password", "passwordAgain", "name", "birthYear"})]
        public static RegisterChildRequest RegisterChildReq(Dictionary<string, object> queryParams) {
            Debug.Log("RegisterChild query run:");
            var request = new RegisterChildRequest();
            
            if (queryParams == null) return request;
            if (queryParams.ContainsKey("processEnded")) { request.processEnded = (Action<UIModel, ProcessResponseCode>) queryParams["processEnded"];}
            if (!queryParams.ContainsKey("username") || !queryParams.ContainsKey("password") || !queryParams.ContainsKey("name")) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.Error));
                return request;
            }
            
            if (!Validator.ValidateName((string) queryParams["name"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegChildFieldName));
                return request;
            }
            
            if (!Validator.ValidateUsername((string) queryParams["username"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegChildFieldUserName));
                return request;
            }
      
            if (!Validator.ValidateBirthYear((string) queryParams["birthYear"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegChildFieldBirthYear));
                return request;
            }
            
            if (!Validator.ValidatePassword((string) queryParams["password"])) {
                request.processEnded?.Invoke(request, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegChildFieldPassword));
                return request;
            }

            Action<RegisteredState, long?> callback = null;
            Child u = new Child();
            u.username = (string) queryParams["username"];
            u.name = (string) queryParams["name"];
            int enteredYear = DateTime.Now.Year - 3;
            if (int.TryParse((string) queryParams["birthYear"], out enteredYear)) {
                u.birthyear = enteredYear;
            } else {
                u.birthyear = DateTime.Now.Year - 3;
            }
            
            var yearDiff = DateTime.Now.Year - enteredYear;
            u.age = yearDiff;

            u.type = "Child";
            callback += request.OnRegister;
             
            DatabaseTables.userProvider.RegisterChild(u, (string) queryParams["password"], callback);
            return request;
        }
        
    }
}
