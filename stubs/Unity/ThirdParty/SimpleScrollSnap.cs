// Stand-in for the SimpleScrollSnap package's carousel component (the project holds only its
// samples): the panels are the Content's children; going to a panel changes it at once, raising
// onPanelChanging then onPanelChanged.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class SimpleScrollSnap : MonoBehaviour
    {
        public GameObject pagination;
        public UnityEvent onPanelSelecting = new UnityEvent(), onPanelSelected = new UnityEvent(), onPanelChanging = new UnityEvent(), onPanelChanged = new UnityEvent();
        public RectTransform Content => GetComponent<ScrollRect>()?.content ?? (transform.childCount > 0 ? transform.GetChild(0).GetChild(0) as RectTransform : null);
        public RectTransform Viewport => GetComponent<ScrollRect>()?.viewport ?? (transform.childCount > 0 ? transform.GetChild(0) as RectTransform : transform as RectTransform);
        public GameObject[] Panels { get; private set; }
        public int NumberOfPanels => Content == null ? 0 : Content.childCount;
        public int CurrentPanel { get; private set; }
        /// <summary>The panel it goes to; setting it changes the panel at once.</summary>
        public int TargetPanel { get => target; set => GoToPanel(value); }
        int target;

        void Awake() => ResetSimpleScrollSnap();
        /// <summary>Reads the panels again and goes back to the first.</summary>
        public void ResetSimpleScrollSnap()
        {
            Panels = Content == null ? new GameObject[0] : Enumerable.Range(0, Content.childCount).Select(i => Content.GetChild(i).gameObject).ToArray();
            CurrentPanel = target = 0;
        }
        public void GoToPanel(int panelNumber)
        {
            if (NumberOfPanels == 0) return;
            target = Mathf.Clamp(panelNumber, 0, NumberOfPanels - 1);
            onPanelChanging.Invoke();
            CurrentPanel = target;
            onPanelChanged.Invoke();
        }
        public void GoToNextPanel() => GoToPanel(TargetPanel + 1);
        public void GoToPreviousPanel() => GoToPanel(TargetPanel - 1);
        public void Add(GameObject panel, int index)
        {
            if (Content == null) return;
            var p = Instantiate(panel, Content, false);
            p.transform.SetSiblingIndex(Mathf.Clamp(index, 0, NumberOfPanels - 1));
            Panels = Enumerable.Range(0, Content.childCount).Select(i => Content.GetChild(i).gameObject).ToArray();
        }
        public void AddVelocity(Vector2 velocity) { }
    }
}
