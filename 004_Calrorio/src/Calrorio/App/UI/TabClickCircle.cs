/*
 * Places and scales its RectTransform from initialPosition and initialScale when it starts, plays
 * the "TabClickCircle" animation, and destroys the whole object when OnEndAnim runs.
 */
using UnityEngine;

namespace Calrorio.App.UI
{
    public class TabClickCircle : MonoBehaviour
    {
        public Vector2 initialPosition = new Vector2(0, 0);
        public Vector3 initialScale = new Vector3(1, 1, 1);

        // Start is called before the first frame update
        void Start()
        {
            RectTransform rect = GetComponent<RectTransform>();
            // Overrides the placement from instantiation, so the circle sits at initialPosition
            // inside the tab it was spawned under.
            rect.anchoredPosition = initialPosition;
            rect.localScale = initialScale;

            GetComponent<Animator>().Play("TabClickCircle");
        }

        void OnEndAnim()
        {
            Destroy(gameObject);
        }
    }
}
