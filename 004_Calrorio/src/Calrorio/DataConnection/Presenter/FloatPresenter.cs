using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {

    /// <summary>
    /// Declares a float source but draws nothing. It serves only as a value binding.
    /// </summary>
    [AddComponentMenu("Presenter/Float Presenter")]
    public class FloatPresenter : Presenter {

        [PresenterProperty(PresenterProperty.PropertyType.Float)]
        public PresenterProperty floatSource;
        public override void AddStateChangedAction() { }
        public override PresenterProperty GetSourceProperty() {
            return floatSource;
        }
        protected override void UIRefreshDerived() {

        }
    }
}
