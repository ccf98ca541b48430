/*
 * Keeps one scene instance that applies the tablet or mobile layout to everything under its
 * canvas. On Start, and whenever UIScaler reports a size change, it calls ApplyByScreenSize on
 * every MobileOverride below the root, including inactive ones. It then notifies every
 * IMobileRefreshEvent, so rebuilds run after all overrides have been applied.
 */
namespace Calrorio.App.UI
{
	using UnityEngine;
    public class MobileLayoutMain : MonoBehaviour
    {
        public Canvas canvas;

        public static MobileLayoutMain Instance { get; private set; }

        /// <summary>
        /// A second instance destroys its own GameObject, so the first one stays registered.
        /// </summary>
        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;//To make it a singleton
            }
            Instance = this;
        }

        void Start()
        {
            RefreshLayout(canvas.gameObject);
            if (UIScaler.Instance == null)
                return;
            // If UIScaler has no instance at Start, no subscription is made, and later size
            // changes are not applied.
            UIScaler.Instance.EventSizeChanged += RefreshLayoutCanvas;
        }

        void OnDestroy()
        {
            if (UIScaler.Instance == null)
                return;
            UIScaler.Instance.EventSizeChanged -= RefreshLayoutCanvas;
        }

        void RefreshLayoutCanvas()
        {
            RefreshLayout(canvas.gameObject);
        }

        void RefreshLayout(GameObject root)
        {
            if(root == null)
                return;
            var overrides = root.transform.GetComponentsInChildren<MobileOverride>(true);
            foreach (var c in overrides)
            {
                c.ApplyByScreenSize();
            }
            var refreshListeners = root.transform.GetComponentsInChildren<IMobileRefreshEvent>(true);
            foreach (var c in refreshListeners)
            {
                c.OnMobileRefresh();
            }
        }

        /// <summary>
        /// Lets other code refresh any subtree, such as newly created UI. It does nothing while no
        /// instance exists.
        /// </summary>
        public static void _RefreshLayout(GameObject root)
        {
            if (Instance != null)
                Instance.RefreshLayout(root);
        }
    }
}
