/*
 * Holds the presenter base class and the components that feed the presenter system: a color
 * palette lookup, a startup config and several query-parameter sources. Presenters read their
 * value through PresenterSourceManager, using the query name, field name and list position from
 * their source property. Each param source answers GetParams with a pair whose key is a query
 * method name and whose value maps one parameter name to one value. Any source that is not
 * configured returns the default pair, whose Key and Value are null. The palette is a static
 * singleton, and PresenterConfig calls Init on the palette and on the response processor at Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json;

using Calrorio.DataConnection.Model;
using NaughtyAttributes;

namespace Calrorio.DataConnection.Presenter
{
    /// <summary>
    /// Base of every presenter: it reads one property of a query's result (GetSourceProperty) at
    /// its list position (listIndexes) and shows it in UIRefreshDerived. listDepth is the list
    /// level of the data it reads: 0 for the query's root, 1 for the items of a top-level list
    /// (whose ListPresenter has listDepth 1), and so on.
    /// </summary>
    public abstract class Presenter : MonoBehaviour
    {
        [HideInInspector] public PresenterScreen screen;
        [HideInInspector] public PresenterTab Tab;
        /// <summary>
        /// The list presenter that owns this presenter. It is set from outside, and nothing in this
        /// class assigns it.
        /// </summary>
        [HideInInspector] public ListPresenter parentPresenter;
        /// <summary>
        /// This is the position path within nested lists, one index per list level.
        /// GetPropertyValue passes it to the source lookup.
        /// </summary>
        [HideInInspector] public List<int> listIndexes = new List<int>();
        /// <summary>
        /// When true, UIRefresh returns before UIRefreshDerived runs, which keeps the displayed
        /// value frozen.
        /// </summary>
        [HideInInspector] public bool preventUIRefresh = false;
        public Action StateChangeCallback;

        public abstract PresenterPropertyProperty GetSourceProperty();
        public abstract void AddStateChangedAction();
        protected abstract void UIRefreshDerived();

        /// <summary>
        /// Reads this query at the given list level or below; inclusive asks for exactly that
        /// level (the lists built at that level).
        /// </summary>
        public virtual bool hasQuery(string queryMethodName, int depth, bool inclusive)
        {
            PresenterPropertyProperty source = GetSourceProperty();
            if (source == null || source.queryMethodName != queryMethodName) return false;
            // Example: for a source at listDepth 2 asked about depth 1, the non-inclusive check
            // gives true (2 >= 1) and the inclusive check gives false (2 != 1).
            return inclusive ? source.listDepth == depth : source.listDepth >= depth;
        }

        public virtual bool hasDepth(int depth)
        {
            PresenterPropertyProperty source = GetSourceProperty();
            // A missing source property never matches any depth.
            return source != null && source.listDepth == depth;
        }

        public void UIRefresh()
        {
            if (preventUIRefresh) return;
            UIRefreshDerived();
        }

        public T GetPropertyValue<T>()
        {
            PresenterPropertyProperty source = GetSourceProperty();
            // With no source property configured, this returns default(T): null for reference
            // types and zero or false for value types.
            if (source == null) return default;
            return PresenterSourceManager.GetSourceData<T>(source.queryMethodName, listIndexes, source.fieldName);
        }

        /// <summary>
        /// An action to run once the screen is displayed; none by default.
        /// </summary>
        public virtual UnityEngine.Events.UnityAction<PresenterScreen> GetScreenDisplayedAction()
        {
            return null;
        }
    }

    
    [CreateAssetMenu(fileName = "ColorPalette", menuName="CalroRio/Color Palette", order = 2)]
    public class ColorPalette : ScriptableObject
    {
        /// <summary>
        /// The first palette constructed becomes the shared instance used by the static lookups.
        /// Later palettes are kept out of it.
        /// </summary>
        private static ColorPalette instance = null;
        [ReorderableList]
        public ColorPaletteItem[] colors = new ColorPaletteItem[0];

        public ColorPalette()
        {
            // Only the first constructed palette is captured. Constructing another one does not
            // replace it.
            if (instance == null)
            {
                instance = this;
            }
        }

        public void Init()
        {
        }

        public static List<string> GetNames()
        {
            List<string> res = new List<string>();
            if (instance == null)
            {
                // With no palette loaded, the list of names is empty rather than null.
                return res;
            }
            foreach (var item in instance.colors)
            {
                res.Add(item.name);
            }
            return res;
        }

        public static Color GetColor(string name)
        {
            // Opaque white is returned when no palette exists or when no entry has the requested
            // name.
            Color res = new Color(1, 1, 1, 1);
            if (instance == null)
            {
                return res;
            }
            // Names are compared exactly, and when two entries share a name the first one wins.
            var item = instance.colors.FirstOrDefault(x => x.name == name);
            if (item != null)
            {
                res = item.color;
            }
            return res;
        }
    }

    [Serializable]
    public class ColorPaletteItem
    {
        public string name;
        public Color color;
    }

    public class PresenterConfig : MonoBehaviour
    {
        public ColorPalette colorPalette; //ScriptableObject asset
        public ProcessResponses processResponses;
        // Start is called before the first frame update
        void Start()
        {
            // Each reference is optional. A null field is skipped and no Init call is made for it.
            if (colorPalette != null) {
                colorPalette.Init();
            }
            if (processResponses != null) {
                processResponses.Init();
            }
        }
    }

    [AddComponentMenu("Presenter Controllers/Dropdown Controller")]
    public class DropdownController : PresenterController, IPresenterParamSource
    {
        public PresenterParamProperty param;
        public bool useIndex = false;

        public KeyValuePair<string, Dictionary<string, System.Object>> GetParams()
        {
            // Both checks compare against "" only. An unset query name or parameter name yields
            // the default pair, and callers must allow for its null Key and Value.
            if (param.queryMethodName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            if (param.paramName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            var dd = GetComponent<Dropdown>();
            if (dd == null) { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            
            // With useIndex on, the parameter is the selected position as text, for example "2".
            // Otherwise it is the label of the selected option.
            var paramValue = useIndex ? dd.value.ToString() : dd.options[dd.value].text;

            var key = param.queryMethodName;
            // The dictionary holds exactly one entry, keyed by the configured parameter name.
            var values = new Dictionary<string, System.Object>() { { param.paramName, paramValue } };
            var result = new KeyValuePair<string, Dictionary<string, System.Object>>(key, values);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }
    }

    [AddComponentMenu("Presenter Controllers/Input Field Controller")]
    public class InputFieldController : PresenterController, IPresenterParamSource
    {
        public PresenterParamProperty param;

        public KeyValuePair<string, Dictionary<string, System.Object>> GetParams()
        {
            if (param.queryMethodName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            if (param.paramName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            var input = GetComponent<InputField>();
            if (input == null) { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            var key = param.queryMethodName;
            // The field's text is sent as typed, with no trimming or validation.
            var values = new Dictionary<string, System.Object>() { { param.paramName, input.text } };
            var result = new KeyValuePair<string, Dictionary<string, System.Object>>(key, values);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }
    }

    public class PresenterController : MonoBehaviour
    {

    }

    /// <summary>
    /// Builds a query parameter from a categories object read from the query result, after first
    /// copying the current toggle states onto its items.
    /// </summary>
    public class SelectListController : Presenter, IPresenterParamSource
    {
        //source of our domain property
        [PresenterProperty(PresenterPropertyAttribute.PropertyType.SelectCategories)]
        public PresenterPropertyProperty categoriesProperty;

        //we'll use this to set our query param
        public PresenterParamProperty param;

        public SelectListPresenter listPresenter;
        public StringPresenter categoryIdPresenter;

        public override void AddStateChangedAction()
        {
        }

        public KeyValuePair<string, Dictionary<string, System.Object>> GetParams()
        {
            if (param.queryMethodName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            if (param.paramName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            Debug.Log("Has source method and name");
            // An empty filter id means every category is updated. A null value from the presenter
            // is turned into "" just below, so it counts as no filter.
            var filterCategoryId = "";
            if (categoryIdPresenter != null)
            {
                filterCategoryId = categoryIdPresenter.GetPropertyValue<string>();
            }
            if (filterCategoryId == null)
            {
                filterCategoryId = "";
            }
            //define the query param from selected toggles
            SelectSourceCategories selectBookCategories = GetPropertyValue<SelectSourceCategories>();
            if (selectBookCategories == null) { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            // Toggle states are keyed by item id, and each value is the item's on or off state.
            Dictionary<string, bool> toggleStates = listPresenter.GetToggleStates();
            foreach (var category in selectBookCategories.categories)
            {
                // Example: with filter "c2", only the items of category "c2" are updated; with "",
                // items in every category are updated.
                if (filterCategoryId == "" || category.id == filterCategoryId)
                {
                    foreach (var item in category.items)
                    {
                        // Items that have no toggle keep their existing selected value.
                        if (toggleStates.ContainsKey(item.id))
                        {
                            // The selected flag is set on the item objects held by the categories
                            // object that is passed on below.
                            item.selected = toggleStates[item.id];
                        }
                    }
                }
            }
            Debug.Log("Selected Items:\nCategory ID: " + filterCategoryId + "\n " + selectBookCategories.ToString());
            var key = param.queryMethodName;
            // The whole categories object becomes the parameter value, not a list of the selected
            // ids.
            var values = new Dictionary<string, System.Object>() { { param.paramName, selectBookCategories } };
            var result = new KeyValuePair<string, Dictionary<string, System.Object>>(key, values);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }

        public override PresenterPropertyProperty GetSourceProperty()
        {
            return categoriesProperty;
        }

        protected override void UIRefreshDerived()
        {
        }
    }

    /// <summary>
    /// Passes the categories object from the query result straight through as a query parameter,
    /// without merging any toggle states into it.
    /// </summary>
    public class SelectSourceController : Presenter, IPresenterParamSource
    {
        //source of our domain property
        [PresenterProperty(PresenterPropertyAttribute.PropertyType.SelectCategories)]
        public PresenterPropertyProperty categoriesProperty;

        //we'll use this to set our query param
        public PresenterParamProperty param;

        public override void AddStateChangedAction()
        {
        }

        public KeyValuePair<string, Dictionary<string, System.Object>> GetParams()
        {
            if (param.queryMethodName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            if (param.paramName == "") { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }
            Debug.Log("Has source method and name");
            //define the query param from selected toggles
            SelectSourceCategories selectBookCategories = GetPropertyValue<SelectSourceCategories>();
            // When the source data has no categories object, this returns the default pair, just
            // as it does when the parameter is not configured.
            if (selectBookCategories == null) { return new KeyValuePair<string, Dictionary<string, System.Object>>(); }

            Debug.Log("Selected Items: " + selectBookCategories.ToString());
            var key = param.queryMethodName;
            var values = new Dictionary<string, System.Object>() { { param.paramName, selectBookCategories } };
            var result = new KeyValuePair<string, Dictionary<string, System.Object>>(key, values);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }

        public override PresenterPropertyProperty GetSourceProperty()
        {
            return categoriesProperty;
        }

        protected override void UIRefreshDerived()
        {
        }
    }
}
