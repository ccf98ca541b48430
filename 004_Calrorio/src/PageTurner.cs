using Calrorio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The logic behind the visual turning of pages
/// </summary>
public class PageTurner : MonoBehaviour
{
    #region Datatypes

    public enum TurnDirection { forward, backward, samePlace }
    #endregion
    #region Properties

    // Page displaymechanism
    public PageView mPeviousPageView;
    public PageView mNextPageView;

    public LoadingScreen mNextLoadingScreen;
    public Button mNextButton;
    public Button mPreviousButton;

    // Page processing variables
    private Page mNextPage;
    private static readonly object key = new object();
    private TurnDirection mCurrentDirection;

    /// <summary>
    /// A turn counts as done only once both views have stopped animating and their pages have
    /// finished loading.
    /// </summary>
    public bool IsLoaded { get { return mPeviousPageView.IsLoaded && mNextPageView.IsLoaded; } }
    #endregion

    private void Start()
    {
    }

    private void Turner_Loaded()
    {
        // After the swap, the previous view holds the page turned away from, so that page is
        // destroyed here.
        mPeviousPageView.ResetPage();
        mNextButton.interactable = true;
        mPreviousButton.interactable = true;
    }

    private void ButtonBlock()
    {
        mNextButton.interactable = false;
        mPreviousButton.interactable = false;
    }

    private void Awake()
    {
        mPeviousPageView.Loaded += Page_Loaded;
        mNextPageView.Loaded += Page_Loaded;
    }

    /// <summary>
    /// Each view raises Loaded on its own, so this acts only once both views have settled.
    /// </summary>
    private void Page_Loaded()
    {
        if (IsLoaded)
        {
            mNextLoadingScreen.Hide();
            Turner_Loaded();
        }
    }

    public void SetLoadingScreens(float aDefaultWidth, float aHeight, float aScale)
    {
        mNextLoadingScreen.Transform.sizeDelta = new Vector2(aDefaultWidth,aHeight);
    }

    /// <summary>
    /// Initiation of the loading of images and quiz components
    /// Note: Does not return anything! Asynchronos image loading
    /// </summary>
    public void TurnToPage(Page aPage, TurnDirection aDirection, string aLoadingScreen, Vector2 aSize, Vector3 aPosition)
    {
        lock (key) // prevent multiple loadings occuring at once
        {
            // The buttons stay disabled until Page_Loaded sees both views loaded.
            ButtonBlock();

            // Swap the next and previous page. 
            // We want to turn the next page towards us
            PageView lPageTmp = mPeviousPageView;
            mPeviousPageView = mNextPageView;
            mNextPageView = lPageTmp;
            mCurrentDirection = aDirection;

            // Make sure the next page when it starts its animation (invisible)
            // appears on top of the current animation that is ending
            mNextPageView.transform.SetAsLastSibling();

            mNextPage = aPage;

            // Set the loadingscreen on the next page. Will be turned in with the turn animation

            mNextLoadingScreen.Clear();
            mNextLoadingScreen.transform.SetParent(mNextPageView.transform, false);
            // LoadingScreenLoaded removes itself after it fires, so each turn subscribes again.
            mNextLoadingScreen.EventLoadFinished += LoadingScreenLoaded;
            mNextLoadingScreen.LoadTexture(aLoadingScreen);
            mNextLoadingScreen.SetSize(aSize);
            mNextLoadingScreen.SetPosition(aPosition);
        }
    }

    /// <summary>
    /// The turn animations start only after the loading-screen texture has loaded. Only backward
    /// uses the left clips; forward and samePlace both use the right ones.
    /// </summary>
    private void LoadingScreenLoaded()
    {
        mNextLoadingScreen.EventLoadFinished -= LoadingScreenLoaded;
        mNextLoadingScreen.Show();

        // loadingscreen is loaded so turn in next page with loadingscreen
        mNextPageView.TurnIn(mCurrentDirection != TurnDirection.backward, mNextPage); 

        // start the animation that turns out the previous page
        mPeviousPageView.TurnOut(mCurrentDirection != TurnDirection.backward);
    }
}
