/*
 * Handles screen navigation for the app, along with the promo data types that are deserialized
 * from JSON. PresenterNavigator is a singleton that collects every PresenterScreen under
 * screenCanvas, hides them, and opens firstScreen. OpenScreen hides other screens according to
 * their type, pushes a PresenterScreenStackItem recording the name, query parameters and tab, and
 * asks the screen to Load. The screen becomes visible only in OnScreenLoaded. OpenBackScreen walks
 * that stack backwards to the Screen-type entry before the current one, trims the stack, and
 * reopens the entry with its saved parameters.
 */
using System;
using System.Collections.Generic;
using Calrorio.DataConnection.LocalDb;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using Calrorio.App.UI;

namespace Calrorio.DataConnection.Presenter
{
    public class PromoEntity
    {
        public string title;
        public string description;
        public string imageUrl;
        public string[] buttonText;
        public string[] buttonLink;
        public DateTime start;
        public DateTime end;
        public string condition;
        /// <summary>
        /// Fields marked JsonIgnore are neither read from nor written to JSON; checkOn keeps its
        /// default entry when the JSON has no value for it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int currentCheck;
        public string[] checkOn = new string[] { "Library" };
        [Newtonsoft.Json.JsonIgnore]
        public List<string> checkedForUsers = new List<string> { };

        public static PromoEntity Get(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PromoEntity>(json);
        }
    }

    public class PromoList
    {
        public PromoEntity[] promos;

        public static PromoList Get(string json)
        {
            // A null JSON string returns null rather than reaching the deserializer.
            if (json == null) { return null; }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PromoList>(json);
        }
    }

    public class PresenterScreenStackItem
    {
        public PresenterScreen screen;
        public QueryParamList queryParams;
        public Dictionary<string, object> screenParams;
        public int tab = -1;
    }

    [AddComponentMenu("Presenter/Main/Presenter Navigator")]
    public class PresenterNavigator : MonoBehaviour
    {
        public delegate void Callback();

        public static PresenterNavigator Instance;
        public static Callback EventApplicationQuit;

        public GameObject screenCanvas;
        public PresenterScreen firstScreen;

        public GameObject loaderScreen;

        protected List<PresenterScreen> screens = new List<PresenterScreen>();
        protected List<PresenterScreenStackItem> screenStack = new List<PresenterScreenStackItem>();

        protected virtual void Awake()
        {
            // Only the first instance registers and collects screens, including inactive children,
            // because of the true argument.
            if (Instance != null) return;
            Instance = this;

            screenCanvas.GetComponentsInChildren<PresenterScreen>(true, screens);
        }

        protected virtual void Start()
        {
            foreach (PresenterScreen screen in screens)
            {
                screen.gameObject.SetActive(false);
            }
            // Start requires firstScreen to be assigned; it is opened by name, so its name must
            // match a collected screen.
            OpenScreen(firstScreen.name);
        }

        public static PresenterScreen GetActivePresenterScreen()
        {
            PresenterScreen ret = null;
            if (Instance == null) return ret;
            if (Instance.screens == null) return ret;
            // Only Screen-type entries count, and when several are active the last one in list
            // order is returned; GetPresenterScreen likewise returns the last name match.
            foreach (PresenterScreen screen in Instance.screens)
            {
                if (screen.type == PresenterScreen.Type.Screen && screen.isActiveAndEnabled)
                {
                    ret = screen;
                }
            }
            return ret;
        }

        public static PresenterScreen GetPresenterScreen(string screenName)
        {
            PresenterScreen ret = null;
            if (Instance == null) return ret;
            if (Instance.screens == null) return ret;
            foreach (PresenterScreen screen in Instance.screens)
            {
                if (screen.name == screenName)
                {
                    ret = screen;
                }
            }
            return ret;
        }

        public static void SetLoaderScreenVisibility(bool visible)
        {
            if (Instance == null) return;
            if (Instance.loaderScreen == null) return;
            Instance.loaderScreen.SetActive(visible);
        }

        protected virtual void OpenScreen(string screenName, QueryParamList queryParams = null, int tab = -1)
        {
            if (screens == null) return;
            int index = screens.FindIndex(e => e.name == screenName);
            if (index < 0) return;

            var beforeLoadState = new PresenterScreen.BeforeLoadState();
            screens[index].BeforeLoadScreen?.Invoke(beforeLoadState);
            // A BeforeLoadScreen handler can set redirected to cancel this open before anything is
            // hidden or pushed.
            if (beforeLoadState.redirected) return;

            foreach (PresenterScreen screen in screens)
            {
                if (screens[index].type == PresenterScreen.Type.Screen)
                {
                    BkrHandler.ClearAllSubscription();
                }
                // Opening a Window keeps Screens visible, and opening a Modal keeps every
                // non-modal visible. The target itself is skipped unless hideAnywayOnOpenScreen is
                // set. For example, opening a Modal over a Screen with a Window open hides only
                // other Modals.
                if (!(screens[index].type == PresenterScreen.Type.Window && screen.type == PresenterScreen.Type.Screen))
                {
                    if (!(screens[index].type == PresenterScreen.Type.Modal && screen.type != PresenterScreen.Type.Modal))
                    {
                        if (!(screens[index].name == screen.name && !screen.hideAnywayOnOpenScreen))
                        {
                            switch (screen.type)
                            {
                                case PresenterScreen.Type.Window:
                                case PresenterScreen.Type.Modal:
                                    // Only active Windows and Modals are hidden, through
                                    // AnimatedScreen.Hide when that component exists, while
                                    // Screens are deactivated directly.
                                    if (screen.isActiveAndEnabled)
                                    {
                                        AnimatedScreen animatedScreen = screen.GetComponent<AnimatedScreen>();
                                        if (animatedScreen != null)
                                        {
                                            animatedScreen.Hide();
                                        }
                                        else
                                        {
                                            screen.gameObject.SetActive(false);
                                        }
                                    }
                                    break;

                                default:
                                    screen.gameObject.SetActive(false); break;
                            }
                        }
                    }
                }
            }
            if (screens[index].useLoadingScreen)
            {
                SetLoaderScreenVisibility(true);
            }
            PresenterScreenStackItem stackItem = new PresenterScreenStackItem()
            {
                screen = screens[index],
                queryParams = queryParams,
                tab = tab
            };
            // Windows and Modals are pushed as well; OpenBackScreen skips them when it looks for a
            // target.
            screenStack.Add(stackItem);

            // The target stays inactive until Load calls back into OnScreenLoaded.
            screens[index].Load(queryParams, null, tab, OnScreenLoaded);
        }

        private void OpenDefaultScreen(string defaultScreen = "")
        {
            if (string.IsNullOrEmpty(defaultScreen)) return;

            string screenToOpen = defaultScreen;
            int tab = -1;
            QueryParamList queryParams = null;

            OpenScreen(screenToOpen, queryParams, tab);
        }

        public void OpenBackScreen(List<string> acceptedScreens = null, string defaultScreen = "", Func<PresenterScreenStackItem, PresenterScreenStackItem, bool> duplicatedFunc = null)
        {
            int stackStartIx = -1;

            if (screenStack == null)
            {
                OpenDefaultScreen(defaultScreen);
                return;
            }
            if (screenStack.Count <= 1)
            {
                OpenDefaultScreen(defaultScreen);
                return;
            }
            int lastStartIx = -1;
            if (screenStack[screenStack.Count - 1].screen.type == PresenterScreen.Type.Screen)
            {
                lastStartIx = screenStack.Count - 1;
            }
            // For stack [Home, List, Popup] with Popup a Window, List becomes lastStartIx, the
            // current screen, and Home is chosen. Both entries are then removed, and reopening
            // Home pushes it again.
            for (int ix = screenStack.Count - 2; ix >= 0; ix--)
            {
                if (screenStack[ix].screen.type == PresenterScreen.Type.Screen)
                {
                    if (lastStartIx == -1)
                    {
                        lastStartIx = ix;
                        continue;
                    }
                    // With a list, Screens not in it are skipped, and so are Screens the duplicate
                    // check matches; the search continues further back.
                    if (acceptedScreens != null)
                    {
                        if (acceptedScreens.Contains(screenStack[ix].screen.name))
                        {
                            if (!(duplicatedFunc != null && duplicatedFunc(screenStack[lastStartIx], screenStack[ix])))
                            {
                                stackStartIx = ix;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without a list, the nearest earlier Screen is taken unless it is a
                        // duplicate of the current one, which ends the search and falls back to
                        // defaultScreen.
                        if (duplicatedFunc != null && duplicatedFunc(screenStack[lastStartIx], screenStack[ix]))
                        {
                            break;
                        }
                        stackStartIx = ix;
                        break;
                    }
                }
            }

            string screenToOpen = defaultScreen;
            int tab = -1;
            QueryParamList queryParams = null;
            if (stackStartIx == -1)
            {

                // With no target and an empty defaultScreen, nothing opens and the stack is left
                // unchanged.
                if (defaultScreen == "")
                {
                    //No possible screen to return found
                    return;
                }
                screenToOpen = defaultScreen;
            }
            else
            {
                screenToOpen = screenStack[stackStartIx].screen.name;
                tab = screenStack[stackStartIx].tab;
                queryParams = screenStack[stackStartIx].queryParams;
            }
            if (stackStartIx >= 0)
            {
                // The target's own entry is removed too, because OpenScreen pushes a new entry for
                // it.
                screenStack.RemoveRange(stackStartIx, screenStack.Count - stackStartIx);
            }
            OpenScreen(screenToOpen, queryParams, tab);
        }

        public static void _OpenBackScreen(List<string> acceptedScreens = null, string defaultScreen = "", Func<PresenterScreenStackItem, PresenterScreenStackItem, bool> duplicatedFunc = null)
        {
            if (Instance == null) return;
            Instance.OpenBackScreen(acceptedScreens, defaultScreen, duplicatedFunc);
        }

        public static void _OpenScreen(string screenName, QueryParamList queryParams = null, int tab = -1)
        {
            if (Instance == null) return;
            Instance.OpenScreen(screenName, queryParams, tab);
        }

        public virtual void OnScreenLoaded(PresenterScreen screen)
        {
            SetLoaderScreenVisibility(false);
            screen.gameObject.SetActive(true);
            // The screen is activated before the layout refresh is requested for its GameObject.
            MobileLayoutMain._RefreshLayout(screen.gameObject);
        }

        public virtual bool IsActiveScreen(PresenterScreen aScreen)
        {
            if (!aScreen.gameObject.activeSelf) return false;
            foreach (PresenterScreen screen in screens)
            {
                if (screen.Equals(aScreen)) continue;
                if (screen.gameObject.activeSelf)
                {
                    // Compares type values by their enum order: the screen is not active if any
                    // other active screen has an equal or higher type.
                    if (aScreen.type <= screen.type)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        void OnApplicationQuit()
        {
            EventApplicationQuit?.Invoke();
        }
    }
}
