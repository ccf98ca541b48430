/*
 * Binds a float-typed source property to a presenter whose refresh changes nothing; its behavior
 * is returning that property from GetSourceProperty, with no state-change hooks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {

    [AddComponentMenu("Presenter/Float Presenter")]
    public class FloatPresenter : Presenter {

        [PresenterProperty(PresenterPropertyAttribute.PropertyType.Float)]
        public PresenterPropertyProperty floatSource;
        public override void AddStateChangedAction() { }
        public override PresenterPropertyProperty GetSourceProperty() {
            return floatSource;
        }
        protected override void UIRefreshDerived() {

        }
    }
}
