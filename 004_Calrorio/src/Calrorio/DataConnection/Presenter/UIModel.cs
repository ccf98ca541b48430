/*
 * Base for view models whose properties live in a per-instance dictionary keyed by property name,
 * with typed get and set helpers and a list of child items. Reading a missing key takes the value
 * from the class's Defaults, or the type's default, stores it and returns it, so later reads see
 * the same value.
 */
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter {
    public abstract class UIModel: IUIModel {
        public List<IUIModel> items = new();
        private Dictionary<string, object> propertyBindings = new();

        protected virtual Dictionary<string, object> Defaults => defaults;
        /// <summary>
        /// Shared by every subclass that does not override Defaults.
        /// </summary>
        static Dictionary<string, object> defaults = new();
        public T GetBinding<T>(string propertyName) {
            if (!string.IsNullOrEmpty(propertyName)) {
                if (propertyBindings.ContainsKey(propertyName)) {
                    // The cast is unchecked, so the stored value must be of type T.
                    return (T)propertyBindings[propertyName];
                }
                else {
                    T defaultValue = default;
                    if (Defaults.ContainsKey(propertyName)) {
                        defaultValue = (T)Defaults[propertyName];
                    }
                    this.SetBinding<T>(propertyName, defaultValue);
                    return defaultValue;
                }
            }
            // Null or empty names are never stored and always read as default(T).
            return default;
        }
        public void SetBinding<T>(string propertyName, T value) {
            if (!string.IsNullOrEmpty(propertyName)) {
                if (!propertyBindings.ContainsKey(propertyName)) {
                    propertyBindings.Add(propertyName, value);
                }
                else {
                    propertyBindings[propertyName] = value;
                }
            }
        }

        public T GetPropertyValue<T>(string propertyName) {
            return this.GetBinding<T>(propertyName);
        }

        public List<IUIModel> GetItems() {
            // Returns the list itself, so changes the caller makes show up in this model.
            return this.items;
        }
    }
}
