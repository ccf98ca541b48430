using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Calrorio.App.UI;

// Placed on various scene objects to aid in rebuilding recursively after UI sizes are changed
public class RebuildLayout : MonoBehaviour, IMobileRefreshEvent
{
    // Configured in scene
    public RectTransform mTransform;
    // Enables a rebuild to occur when this object's OnEnable is called, useful if this object is visible when a new scene is loaded
    public bool mOnEnable = false;
    // Enables a rebuild to occur when OnMobileRefresh is provided by the app's mobile refresh manager
    public bool mOnMobileRefresh = false;

    private void OnEnable()
    {
        // Set mOnEnable in the scene for objects that are visible when the scene loads.
        if (mOnEnable)
        {
            Rebuild();
        }
    }
    // Rebuilds the UI
    public void Rebuild()
    {
        // Falls back to this object's own RectTransform.
        if (mTransform == null)
            mTransform = GetComponent<RectTransform>();

        // StartCoroutine needs an active object, which is why OnMobileRefresh checks
        // isActiveAndEnabled first.
        StartCoroutine(ERebuildLayout());
    }

    // Coroutine based rebuild
    private IEnumerator ERebuildLayout()
    {
        // Rebuilds next frame - so UI changes need to complete before rebuilding
        yield return new WaitForEndOfFrame();

        if (mTransform != null)
        {
            // Immediate rebuild
            LayoutRebuilder.ForceRebuildLayoutImmediate(mTransform);
        }

        // Rebuilds next frame - so UI changes need to complete before rebuilding
        yield return new WaitForEndOfFrame();

        // A second pass picks up parent sizes that depend on children resized in the first pass.
        if (mTransform != null)
        {
            // Immediate rebuild
            LayoutRebuilder.ForceRebuildLayoutImmediate(mTransform);
        }
    }
    // Called by app when a remote refresh is complete and new data is available
    public void OnMobileRefresh()
    {
        // If configured to refresh, rebuild
        if (mOnMobileRefresh && isActiveAndEnabled)
        {
            Rebuild();
        }
    }
}
