/*
 * Animates one book page in or out with its required Animation component and owns the Page object
 * it shows. TurnIn swaps in a new page, plays the right or left in-clip and re-arms a one-shot
 * flag. Update then raises Loaded once the clip has stopped and the page has finished loading. A
 * page is destroyed when it is replaced, when it is reset, or when this view is destroyed.
 */
using UnityEngine;
using Calrorio;

/// <summary>
/// Component to control the animation
/// of a book page
/// </summary>
[RequireComponent(typeof(Animation))]
public class PageView : MonoBehaviour
{

    public delegate void PageEvent();

    public event PageEvent Loaded;
    public AnimationClip mInAnimationClipLeft;
    public AnimationClip mInAnimationClipRight;
    public AnimationClip mOutAnimationClipLeft;
    public AnimationClip mOutAnimationClipRight;
    private Animation mAnimation;
    public Page mCurrentPage;
    /// <summary>
    /// Keeps Loaded from firing every frame; TurnIn clears it so that each turn reports once.
    /// </summary>
    private bool mLoadedEventSent = false;
    public bool IsLoaded
    {
        get
        {
            // A view without a page counts as loaded as soon as its animation stops.
            return mAnimation.isPlaying == false && (mCurrentPage == null || mCurrentPage.IsLoading == false);
        }
    }

    #region Init/Sleep
    void Awake()
    {
        mAnimation = GetComponent<Animation>();
    }

    public void SetPage(Page aPage)
    {
        if (mCurrentPage != null)
        {
            Destroy(mCurrentPage.gameObject);
        }
        mCurrentPage = aPage;
    }

    public void TurnIn(bool aForward, Page aPage)
    {
        SetPage(aPage);
        // TurnIn can be called before Awake has cached the component.
        if (mAnimation == null)
        {
            mAnimation = GetComponent<Animation>();
        }
        mAnimation.Stop();
        mAnimation.clip = (aForward == true) ? mInAnimationClipRight : mInAnimationClipLeft;
        mAnimation.Play();
        mLoadedEventSent = false;
    }
      
    void Update() 
    {
        if (mCurrentPage == null)
        {
            return;
        }

        if (mLoadedEventSent == false && IsLoaded == true)
        {
            mLoadedEventSent = true;
            mCurrentPage.transform.SetParent(transform, false); // Makes current page top of hierarchy (needed if load is too quick)
            mCurrentPage.transform.SetAsFirstSibling(); // The page is still set with its old order and it might not stick. It is better explicitly defined

            // Send to turner
            Loaded?.Invoke();
        }        
    }

    public void TurnOut(bool aForward)
    {
        if (mAnimation == null)
        {
            mAnimation = GetComponent<Animation>();
        }
        mAnimation.Stop();
        mAnimation.clip = (aForward == true) ? mOutAnimationClipRight : mOutAnimationClipLeft;
        mAnimation.Play();
    }

    /// <summary>
    /// Unlike SetPage, this also clears the reference, so IsLoaded no longer waits on that page.
    /// </summary>
    public void ResetPage()
    {
        if (mCurrentPage != null)
        {
            Destroy(mCurrentPage.gameObject);
            mCurrentPage = null;
        }
    }

    public void OnDestroy()
    {
        if (mCurrentPage != null)
        {
            Destroy(mCurrentPage.gameObject);
        }
    }
    #endregion
}
