using System;
using System.Collections.Generic;
using System.Linq;
using Calrorio.App;
using Calrorio.DataConnection;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter;
using Calrorio.Main;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;

namespace Calrorio.Start
{
    /// <summary>
    /// The scenes as the Unity editor holds them: the objects with the project's own components
    /// and the fields the scene sets. Objects are built inactive and switched on once their fields
    /// are set, as Unity loads a scene (Awake sees the serialized fields).
    /// </summary>
    public static class Scenes
    {
        /// <summary>The screens of scene "app", by name; the first one opens the others.</summary>
        public static readonly List<string> AppScreens = new List<string> { "FirstScreen", "AppIntroSlideshow", "ProfileSelector", "Library" };

        public static GameObject Object(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Plays the start: the engine's start-up methods, the handler for scene "app", then scene "splash".</summary>
        public static SplashScreen Start()
        {
            Host.RunInitializeOnLoadMethods(typeof(SplashScreen).Assembly);
            Host.SetSceneHandler("app", () => BuildApp());
            return BuildSplash();
        }

        /// <summary>Scene "splash": the request handler, the book download handler, the loader with its tables and the splash with its windows.</summary>
        public static SplashScreen BuildSplash()
        {
            var api = Object("APIRequestHandler");
            api.AddComponent<APIRequestHandler>();
            var bkr = Object("BkrHandler");
            bkr.AddComponent<BkrHandler>();

            var loaderObject = Object("LoaderManeger");
            var loader = loaderObject.AddComponent<LoaderManeger>();
            loader.tables = new[] { LoaderTableType.Book, LoaderTableType.BookUserData, LoaderTableType.Config }
                .Select(t => new LoaderManeger.TableItem { tableType = t }).ToArray();

            var splashObject = Object("SplashScreen");
            var splash = splashObject.AddComponent<SplashScreen>();
            splash.mLoaderManeger = loader;
            splash.mNoInternetWindow = Object("NoInternetWindow", splashObject.transform);
            splash.mUpdateWindow = Object("UpdateWindow", splashObject.transform);
            var button = Object("UpdateButton", splash.mUpdateWindow.transform);
            button.SetActive(true);
            splash.mUpdateButton = button.AddComponent<Button>();

            foreach (var go in new[] { api, bkr, loaderObject, splashObject }) go.SetActive(true);
            return splash;
        }

        /// <summary>More of scene "app": builds further screens (with their presenters) under the canvas before the scene starts.</summary>
        public static Action<Transform> MoreScreens;

        /// <summary>Scene "app": Main with its Config, the presenter managers, the translations, the user and deep link managers, the book download handler, and the navigator with its screens.</summary>
        public static PresenterNavigator BuildApp()
        {
            var main = Object("Main");
            main.AddComponent<Calrorio.App.Main>().mConfig = ScriptableObject.CreateInstance<Config>();

            var presenter = Object("Presenter");
            presenter.AddComponent<PresenterSourceManager>().sources.items = new List<PresenterSourceModel> { new PresenterSourceModel { queryMethodName = "BookDetails", persistent = true } };
            var presenterConfig = presenter.AddComponent<PresenterConfig>();
            presenterConfig.colorPalette = ScriptableObject.CreateInstance<ColorPalette>();
            presenterConfig.processResponses = ScriptableObject.CreateInstance<ProcessResponses>();
            presenter.AddComponent<TranslationManager>();
            presenter.AddComponent<UserManager>();
            presenter.AddComponent<ProcessDeeplinkManager>();
            var bkr = Object("BkrHandler");
            bkr.AddComponent<BkrHandler>();

            var canvas = Object("Canvas");
            var screens = new Dictionary<string, PresenterScreen>();
            foreach (var name in AppScreens)
            {
                var screenObject = Object(name, canvas.transform);
                var screen = screenObject.AddComponent<PresenterScreen>();
                screen.presenterTabs = new List<PresenterTab>();
                screens[name] = screen;
            }
            var dispatcher = screens["FirstScreen"].gameObject.AddComponent<FirstScreenDispatcher>();
            screens["FirstScreen"].BeforeLoadScreen.AddListener(state => dispatcher.OnScreenDisplayed());
            var library = screens["Library"].gameObject.AddComponent<Calrorio.DataConnection.Presenter.CustomScripts.Library>();
            screens["Library"].BeforeLoadScreen.AddListener(state => library.CheckTodayWelcome());

            MoreScreens?.Invoke(canvas.transform);

            var navigatorObject = Object("PresenterNavigator");
            var navigator = navigatorObject.AddComponent<PresenterNavigator>();
            navigator.screenCanvas = canvas;
            navigator.firstScreen = screens["FirstScreen"];
            navigator.loaderScreen = Object("Loader", canvas.transform);

            foreach (var go in new[] { main, presenter, bkr, canvas, navigatorObject }) go.SetActive(true);
            return navigator;
        }
    }
}
