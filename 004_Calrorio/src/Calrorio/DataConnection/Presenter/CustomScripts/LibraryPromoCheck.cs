/*
 * Chooses at most one promotion from the config-supplied promo list and opens it in the
 * LibraryPopupPromo screen. CheckPromo walks the promos in array order and takes the first one
 * that passes every check. The promo must not yet have been seen by this user or by the
 * unregistered marker, and its condition text must evaluate to true. Its start–end window must
 * also contain the current UTC time, and it must list the current screen name. Conditions are
 * logic expressions parsed with B83.LogicExpressionParser, where each Condition name is bound to a
 * boolean from ConditionValue and each ConditionDouble name to a number from ConditionDoubleValue
 * before evaluation.
 */
using B83.LogicExpressionParser;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.DataConnection.Model;
using System;
using System.Linq;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class LibraryPromoCheck : MonoBehaviour
    {
        public enum Condition
        {
            Always,
            Never,
            Registered,
            Teacher,
            Parent,
            Child,
            Subscribed,
            HasAppSubscription,
            HasSchoolSubscription,
            TrialStarted,
            OnIosOrAndroid
        }

        public enum ConditionDouble
        {
            Lang
        }

        /// <summary>
        /// Cached after the first non-null result; if PromoList.Get returns null, the config is
        /// read again on the next access.
        /// </summary>
        private static PromoList _promoList;
        public static PromoList promoList
        {
            get
            {
                if(_promoList == null)
                {
                    _promoList = PromoList.Get(DatabaseTables.configDataTable.GetString("promo"));
                }
                return _promoList;
            }
        }
        /// <summary>
        /// Static, so the choice is shared by every instance; it is reset to null at the start of
        /// each CheckPromo call.
        /// </summary>
        private static PromoEntity promoToDisplay;
        public void CheckPromo(PresenterScreen screen)
        {
            promoToDisplay = null;
            if(promoList == null)
            {
                return;
            }
            if(promoList.promos == null)
            {
                return;
            }
            if(promoList.promos.Length == 0)
            {
                return;
            }
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            foreach(var promo in promoList.promos)
            {
                if(promo == null)
                {
                    continue;
                }
                if(activeUser != null)
                {
                    // Users are marked in checkedForUsers by id, and sessions with no active user
                    // share the single "NotRegistered" marker, so a promo is shown at most once
                    // per marker for as long as the list keeps its entries.
                    if(promo.checkedForUsers.Contains(activeUser.id))
                    {
                        continue;
                    }
                }
                else
                {
                    if(promo.checkedForUsers.Contains("NotRegistered"))
                    {
                        continue;
                    }
                }
                // An empty or null condition text evaluates to false, so a promo without a
                // condition is never shown.
                if(!ParseCondition(promo.condition))
                {
                    continue;
                }
                // Both bounds are inclusive: a promo is eligible when start <= UtcNow <= end.
                if(DateTime.UtcNow < promo.start)
                {
                    continue;
                }
                if(DateTime.UtcNow > promo.end)
                {
                    continue;
                }
                // A null screen accepts the first otherwise eligible promo, regardless of its
                // checkOn list.
                if(screen == null || promo.checkOn.Contains(screen.name))
                {
                    promoToDisplay = promo;
                    break;
                }
            }
            if(promoToDisplay == null)
            {
                return;
            }
            // The chosen promo is marked as seen before it opens, so a second CheckPromo call in
            // the same run moves on to the next eligible promo.
            string key = (activeUser != null) ? activeUser.id : "NotRegistered";
            if(!promoToDisplay.checkedForUsers.Contains(key))
            {
                promoToDisplay.checkedForUsers.Add(key);
            }
            // Records which checkOn entry triggered the display; for example, checkOn
            // {"Library","Home"} on screen Home gives 1, while a null screen gives -1, which is
            // then clamped to 0.
            promoToDisplay.currentCheck = (screen != null) ? Array.IndexOf<string>(promoToDisplay.checkOn, screen.name) : -1;
            if(promoToDisplay.currentCheck == -1)
            {
                promoToDisplay.currentCheck = 0;
            }
            QueryParamList queryParams = new QueryParamList();
            queryParams.AddParam("PopupPromo", "promoToDisplay", promoToDisplay);
            PresenterNavigator._OpenScreen("LibraryPopupPromo", queryParams);
        }

        /// <summary>
        /// Maps one Condition to its current boolean; with no active user, Registered, Parent,
        /// Teacher, Child and TrialStarted are all false.
        /// </summary>
        public static bool ConditionValue(Condition condition)
        {
            bool result = false;
            User activeUser = DatabaseTables.userProvider.GetActiveUser();
            switch(condition)
            {
                case Condition.Always: // Always
                    result = true;
                    break;
                case Condition.Never: // Never
                    result = false;
                    break;
                case Condition.Registered: // Registered
                    result = activeUser != null;
                    break;
                case Condition.Parent: // Parent
                    // Parent is satisfied by an Adult user.
                    result = activeUser is Adult;
                    break;
                case Condition.Teacher: // Teacher
                    result = activeUser is Teacher;
                    break;
                case Condition.Child: // Child
                    result = activeUser is Child;
                    break;
                case Condition.Subscribed: // Subscribed
                    result = Query.HasAppSubscription(activeUser) || Query.HasSchoolSubscription(activeUser);
                    break;
                case Condition.HasAppSubscription: // HasAppSubscription
                    result = Query.HasAppSubscription(activeUser);
                    break;
                case Condition.HasSchoolSubscription: // HasSchoolSubscription
                    result = Query.HasSchoolSubscription(activeUser);
                    break;
                case Condition.TrialStarted: // TrialStarted
                    // True for a teacher whose trialStarted is unset or false, and false for every
                    // other user type.
                    if(activeUser is Teacher teacher)
                    {
                        result = !teacher.trialStarted.HasValue || !teacher.trialStarted.Value;
                    }
                    break;
                case Condition.OnIosOrAndroid: // OnIosOrAndroid
                    result = Query.OnIosOrAndroid();
                    break;
            }
            return result;
        }

        public static double ConditionDoubleValue(ConditionDouble condition)
        {
            // -1 is returned for any ConditionDouble value that has no case.
            double result = -1;
            switch(condition)
            {
                case ConditionDouble.Lang: // Language
                    // The language enum is exposed as its integer value, so a condition compares
                    // Lang against a number.
                    result = (int)TranslationManager.GetLang();
                    break;
            }
            return result;
        }

        public static bool ParseCondition(string conditionText)
        {
            bool result = false;
            if(string.IsNullOrEmpty(conditionText))
            {
                return result;
            }
            Parser p = new Parser();
            // Parse a logical expression
            LogicExpression exp = p.Parse(conditionText);

            // Every enum name is bound on every call, whether or not the expression mentions it,
            // so each ConditionValue lookup runs each time.
            foreach(var item in Enum.GetValues(typeof(Condition)))
            {
                exp[((Condition)item).ToString()].Set(LibraryPromoCheck.ConditionValue((Condition)item));
            }
            foreach(var item in Enum.GetValues(typeof(ConditionDouble)))
            {
                exp[((ConditionDouble)item).ToString()].Set(LibraryPromoCheck.ConditionDoubleValue((ConditionDouble)item));
            }
            result = exp.GetResult();
            return result;
        }
    }
}
