/*
 * Sets up and drives page display for a book. Init stores the page prefab and sizes the loading
 * screen. Each GoToPage call then builds a new page object, starts loading its content, and hands
 * it to the PageTurner on the same object to animate in. The page built last is kept so the next
 * call can reset it first.
 */
using UnityEngine;

/// <summary>
/// Hides intermediate level functions
/// </summary>
[RequireComponent(typeof(PageTurner))]
public class BookWrapper : MonoBehaviour
{
    #region Properties

    public Transform mHideableObjects;
    /// <summary>
    /// Page built by the last GoToPage call; it is reset at the start of the next one.
    /// </summary>
    private Calrorio.Page mPreviousPage;
    private PageTurner mPageTurner;
    private GameObject mPagePrefab;

    public bool IsLoaded { get { return mPageTurner.IsLoaded; } }
    #endregion

    #region Initiation/Destruction

    private void Awake()
    {
        mPageTurner = GetComponent<PageTurner>();
    }

    #endregion

    /// <summary>
    /// Initiation of book component
    /// </summary>
    public void Init(GameObject aPagePrefab, float aDefaultWidth, float aHeight, float aScale)
    {
        mPagePrefab = aPagePrefab;
        // Awake may not have run yet if Init is called while the object is inactive.
        if (mPageTurner == null)
        {
            mPageTurner = GetComponent<PageTurner>();
        }
        mPageTurner.SetLoadingScreens(aDefaultWidth, aHeight, aScale);
    }

    public Calrorio.Page GoToPage(Xml.Page aCurrentPageData, PageTurner.TurnDirection aDirection, string aCurrentBookId, int aPageNumber)
    {
        if (mPreviousPage != null)
        {
            mPreviousPage.Reset();
        }
        GameObject loPage = Instantiate(mPagePrefab, mHideableObjects, false); // Create new page
        Calrorio.Page loPageData = loPage.GetComponent<Calrorio.Page>();
        loPage.name = "Page " + aCurrentPageData.name;
        loPageData.Load(aCurrentPageData, aCurrentBookId, aPageNumber); // Initiate the loading of content
        // Only the first layer's size and position are used to place the loading screen, so the
        // page data must hold at least one layer.
        Vector2 loLayerSize = aCurrentPageData.layers[0].size;
        Vector3 loLayerPosition = aCurrentPageData.layers[0].position;
        mPageTurner.TurnToPage(loPageData, aDirection, aCurrentPageData.loadingscreen, loLayerSize, loLayerPosition); // Send the content to be displayed
        mPreviousPage = loPageData;
        return loPageData;
    }
}
