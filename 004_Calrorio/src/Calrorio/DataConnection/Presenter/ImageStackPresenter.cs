/*
 * Registers with ImageStack while enabled and measures its distance from ImageStack.Center along
 * one axis, vertical by default, at most once per second of real time, exposing it as Distance.
 * float.MaxValue stands for no measurement: it is set on enable, on disable and when no center
 * exists. Refresh stores the bound DynamicImage and makes the Image transparent only when its URL
 * is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {
    [AddComponentMenu("Presenter/Image Stack Presenter")]

    public class ImageStackPresenter : Presenter {
        [PresenterProperty(PresenterPropertyAttribute.PropertyType.Image)]
        public PresenterPropertyProperty imageField;
        


        public ImageStackItem imageStackItem;
        public Image image { get; private set; }
        private float _distance = float.MaxValue;
        public float Distance {
            get {
                return _distance;
            }
            private set {
                _distance = value;
            }
        }
        public DynamicImage dImage { get; private set; }
        public bool IsVertical = true;
        private RectTransform rect = null;
        private float lastCalculate = 0;
        private void Awake() {
            image = GetComponent<Image>();
        }
        public override PresenterPropertyProperty GetSourceProperty() {
            return imageField;
        }
        public override void AddStateChangedAction() { }
        /// <summary>
        /// Awake runs before this, so image is already cached; rect is cached here before the first
        /// measurement.
        /// </summary>
        private void OnEnable() {
            if (image != null) {
                Color c = image.color;
                c.a = 0f;
                image.color = c;
            }
            ImageStack.AddPresenter(this);
            Distance = float.MaxValue;
            rect = GetComponent<RectTransform>();
        }
        private void OnDisable() {
            ImageStack.RemovePresenter(this);
            Distance = float.MaxValue;
        }
        protected override void UIRefreshDerived() {
            dImage = GetPropertyValue<DynamicImage>();
            if (dImage == null) return;
            // A non-empty URL leaves the Image untouched, and a null image also returns early.
            if (dImage.url != "") return;
            image = GetComponent<Image>();
            if (image != null) {
                Color c = image.color;
                c.a = 0f;
                image.color = c;
            }
        }
        private void Update() {
            CalculateDistance();
        }
        private void CalculateDistance() {
            // lastCalculate starts at 0, so no measurement happens during the first second after
            // startup.
            if (Time.realtimeSinceStartup - lastCalculate < 1f) return;
            lastCalculate = Time.realtimeSinceStartup;
            float xDist = float.MaxValue;
            float yDist = float.MaxValue;        

            if(ImageStack.Center == null) {
                Distance = IsVertical?yDist:xDist;
                return;
            }
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            // Midpoint of the bottom-left and top-right world corners.
            Vector2 itemCenter = new Vector2(corners[0].x + (corners[2].x - corners[0].x) / 2f, corners[0].y + (corners[2].y - corners[0].y) / 2f);

            // Center was checked for null above, so the casts have a value to read.
            xDist = Mathf.Abs((float)ImageStack.Center?.x - itemCenter.x);
            yDist = Mathf.Abs((float)ImageStack.Center?.y - itemCenter.y);

            Distance = IsVertical?yDist:xDist;
        }
    }
}
