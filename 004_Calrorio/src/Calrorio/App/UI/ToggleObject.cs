/*
 * Makes this object's Button switch a target object on or off with each click. It can also force
 * an immediate layout rebuild of mRefreshTarget in the same frame, so the surrounding layout
 * reflects the change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    [RequireComponent(typeof(Button))]
    public class ToggleObject : MonoBehaviour
    {
        private Button mButton;
        public GameObject mTarget;

        public bool mRefreshLayout;
        public RectTransform mRefreshTarget;


        // Start is called before the first frame update
        void Start()
        {
            mButton = GetComponent<Button>();
            mButton?.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (mTarget == null)
            {
                return;
            }

            // Uses activeSelf, so the target's own flag flips even when one of its parents is
            // inactive.
            mTarget.SetActive(!mTarget.activeSelf);

            if (mRefreshLayout && mRefreshTarget != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(mRefreshTarget);
            }
        }
    }
}
