/*
 * Sends the active user to a feature intro screen that matches their role. Redirect shows each
 * intro only once per user and intro type. It records each view as JSON under the PlayerPrefs key
 * users_watched_app_intro and marks the pending screen load as redirected. ProvideRequiredIntro
 * opens the matching intro every time, or the general slideshow when nobody is logged in. Both
 * first set the static return targets on DetectSlideshowEnd, which picks the screen to open after
 * the last slide.
 */
using UnityEngine;
using DanielLochner.Assets.SimpleScrollSnap;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.App;

public class AppIntroRedirecter : MonoBehaviour
{
    bool ApplyUserType(PresenterScreen.BeforeLoadState beforeLoadState, User activeUser, UsersWatchedAppIntro watchedAppIntro, string screenName, UsersWatchedAppIntroEntity.IntroType introType)
    {
        // The match needs both the user id and the intro type, so a child who later gains a school
        // subscription still gets the Student intro once.
        if (!watchedAppIntro.items.Exists(i => i.id == activeUser.id && i.introType == introType))
        {
            watchedAppIntro.items.Add(new UsersWatchedAppIntroEntity() { introType = introType, id = activeUser.id });
            // The updated list is saved before navigating, so the intro counts as watched even if
            // the user leaves it early.
            PlayerPrefs.SetString("users_watched_app_intro", JsonUtility.ToJson(watchedAppIntro));
            PresenterNavigator._OpenScreen(screenName);
            beforeLoadState.redirected = true;
            return true;
        }
        return false;
    }
    public void Redirect(PresenterScreen.BeforeLoadState beforeLoadState)
    {
        // After the intro the user goes to Library, and the empty nextSlideShow stops a chained
        // slideshow from opening instead.
        DetectSlideshowEnd.returnScreen = "Library";
        DetectSlideshowEnd.nextSlideShow = "";

        User activeUser = DatabaseTables.userProvider.GetActiveUser();

        if (activeUser != null)
        {

            UsersWatchedAppIntro watchedAppIntro;
            // With no saved key, every intro counts as unwatched for every user.
            if (PlayerPrefs.HasKey("users_watched_app_intro"))
            {
                watchedAppIntro = JsonUtility.FromJson<UsersWatchedAppIntro>(PlayerPrefs.GetString("users_watched_app_intro"));
            }
            else
            {
                watchedAppIntro = new UsersWatchedAppIntro();
            }

            // Each branch returns, so only one intro is considered, and a user of none of these
            // types is not redirected.
            if (activeUser is Child)
            {
                if (Query.HasSchoolSubscription(activeUser))
                    ApplyUserType(beforeLoadState, activeUser, watchedAppIntro, "FeaturesStudent", UsersWatchedAppIntroEntity.IntroType.Student);
                else
                    ApplyUserType(beforeLoadState, activeUser, watchedAppIntro, "FeaturesChild", UsersWatchedAppIntroEntity.IntroType.Child);
                return;
            }

            if (activeUser is Teacher)
            {
                ApplyUserType(beforeLoadState, activeUser, watchedAppIntro, "FeaturesTeacher", UsersWatchedAppIntroEntity.IntroType.Teacher);
                return;
            }

            if (activeUser is Adult) // Normal guardian
            {
                ApplyUserType(beforeLoadState, activeUser, watchedAppIntro, "FeaturesParent", UsersWatchedAppIntroEntity.IntroType.Parent);
                return;
            }
        }
    }
    public void ProvideRequiredIntro()
    {
        // The intro returns to the screen that was active when it was requested.
        DetectSlideshowEnd.returnScreen = PresenterNavigator.GetActivePresenterScreen().name;
        DetectSlideshowEnd.nextSlideShow = "";

        User activeUser = DatabaseTables.userProvider.GetActiveUser();

        if (activeUser != null)
        {
            if (activeUser is Child)
            {
                if (Query.HasSchoolSubscription(activeUser))
                    PresenterNavigator._OpenScreen("FeaturesStudent");
                else
                    PresenterNavigator._OpenScreen("FeaturesChild");
                return;
            }
            if (activeUser is Teacher)
            {
                PresenterNavigator._OpenScreen("FeaturesTeacher");
                return;
            }
            if (activeUser is Adult) // Normal guardian
            {
                PresenterNavigator._OpenScreen("FeaturesParent");
                return;
            }
        }
        else
        {
            // With no active user the general slideshow opens, and returnScreen stays set to the
            // current screen.
            PresenterNavigator._OpenScreen("AppIntroSlideshow");
        }
    }
}
