/*
 * Adds the library screens to the app canvas and gives tests ways to read query data and screen
 * state. Screens is given the canvas. It adds title presenters and the level, promo and
 * new-assignment components to the existing Library screen, builds a search bar, and creates one
 * PresenterScreen for each entry of the screens table. Screens also sets the static Promo,
 * SearchSubmit and SearchText fields, which later calls overwrite. Params, Data, Titles and Active
 * are stand-alone readers of query params, source models, item titles and screen activity.
 */
using System.Collections.Generic;
using System.Linq;
using Calrorio.App.UI;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.Start;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.Tests.Helpers
{
    /// <summary>
    /// The library's screens of scene "app" (Scenes.MoreScreens): each screen holds a StringPresenter
    /// per query it shows, as the prefabs bind them; Library carries the new-assignment check, the promo
    /// check and the level filter; the search bar a SubmitController with the Search filters and the text.
    /// </summary>
    public static class Library
    {
        public static LibraryPromoCheck Promo;
        public static SubmitController SearchSubmit;
        public static Text SearchText;

        /// <summary>
        /// Each entry gives a screen's name, its PresenterScreen type, and the queries whose titles
        /// it shows.
        /// </summary>
        static readonly Dictionary<string, (PresenterScreen.Type type, string[] queries)> screens = new()
        {
            ["BookDetails"] = (PresenterScreen.Type.Screen, new[] { "BookDetails", "SimilarBooksShelf" }),
            ["Recommend"] = (PresenterScreen.Type.Window, new[] { "Recommend" }),
            ["SearchScreen"] = (PresenterScreen.Type.Screen, new[] { "ShelfSearch" }),
            ["LibraryPopupPromo"] = (PresenterScreen.Type.Modal, new[] { "PopupPromo" }),
            ["NewBookAssignment"] = (PresenterScreen.Type.Modal, new[] { "NewBookAssignments" }),
            ["BookRewards"] = (PresenterScreen.Type.Screen, new[] { "BookRewards" }),
        };

        /// <summary>
        /// The presenter writes the query's field, which defaults to "title", into a Text on a new
        /// child of screen.
        /// </summary>
        public static StringPresenter Show(Transform screen, string query, string field = "title")
        {
            var go = Scenes.Object(query, screen);
            go.AddComponent<Text>();
            var p = go.AddComponent<StringPresenter>();
            p.stringSource = new PresenterPropertyProperty { queryMethodName = query, fieldName = field };
            go.SetActive(true);
            return p;
        }

        public static void Screens(Transform canvas)
        {
            var library = canvas.Find("Library");
            foreach (var q in new[] { "HomeScreenShelves", "BSScreenShelves" }) Show(library, q);
            var levels = library.gameObject.AddComponent<LibraryLevels>();
            // OnShowLibrary runs before each load of the Library screen, so the level filter
            // applies before the screen shows.
            library.GetComponent<PresenterScreen>().BeforeLoadScreen.AddListener(levels.OnShowLibrary);
            Promo = library.gameObject.AddComponent<LibraryPromoCheck>();
            Scenes.Object("assignments", library).AddComponent<LibraryNewAssignmentsCheck>().gameObject.SetActive(true);

            var bar = Scenes.Object("SearchBar", library);
            bar.AddComponent<Search>();
            SearchText = bar.AddComponent<Text>();
            // The bar's text becomes ShelfSearch's "searchText" param, and the SubmitController
            // takes the bar as its param source and targets "SearchScreen".
            bar.AddComponent<TextController>().param = new PresenterParamProperty { queryMethodName = "ShelfSearch", paramName = "searchText" };
            SearchSubmit = bar.AddComponent<SubmitController>();
            SearchSubmit.screen = "SearchScreen";
            SearchSubmit.paramSources.Add(bar);
            bar.SetActive(true);

            foreach (var (name, (type, queries)) in screens)
            {
                var screen = Scenes.Object(name, canvas).AddComponent<PresenterScreen>();
                screen.type = type;
                screen.presenterTabs = new List<PresenterTab>();
                foreach (var q in queries) Show(screen.transform, q);
            }
        }

        public static QueryParamList Params(string query, string name, object value)
        {
            var list = new QueryParamList();
            list.AddParam(query, name, value);
            return list;
        }

        /// <summary>
        /// The source model is looked up by query name, and GetUIModelFromList is called with null.
        /// </summary>
        public static IUIModel Data(string query) => PresenterSourceManager.GetSourceModel(query).GetUIModelFromList(null);

        /// <summary>
        /// The titles come back in the shelf's item order.
        /// </summary>
        public static string[] Titles(IUIModel shelf) => shelf.GetItems().Select(b => b.GetPropertyValue<string>("title")).ToArray();

        /// <summary>
        /// Only activeSelf is read, so a screen whose parent is inactive still reports true.
        /// </summary>
        public static bool Active(string screen) => PresenterNavigator.GetPresenterScreen(screen).gameObject.activeSelf;
    }
}
