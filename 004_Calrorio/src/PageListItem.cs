/*
 * Handles one button in the page strip. Setup labels it with the one-based page number, marks it
 * as a game page when the page data has a non-empty gametype, and swaps in the game sprite.
 * OnClick raises EventClicked with the page index. OnPageLoaded runs for every item on each page
 * load: it disables the current page's button and picks active or normal colours, using a separate
 * colour set for game pages.
 */
using Calrorio;
using UnityEngine;
using UnityEngine.UI;

public class PageListItem : MonoBehaviour
{
    public delegate void Callback(int aValue);

    public Button mButton;
    public Image mImage;
    public Text mText;

    public Color mImageColorNormal = Color.white;
    public Color mImageColorActive = Color.blue;

    public Color mTextColorNormal = Color.blue;
    public Color mTextColorActive = Color.white;

    public Color mGameImageColorNormal = Color.white;
    public Color mGameImageColorActive = Color.red;

    public Color mGameTextColorNormal = Color.red;
    public Color mGameTextColorActive = Color.white;

    public Sprite mGameSprite;
    /// <summary>
    /// The prefab's sprite is kept so it can be restored while a game page is the current page.
    /// </summary>
    private Sprite mOriginalSprite = null;

    public int mPageIndex = 0;

    public bool mIsInteractable = true;

    private bool mIsGame = false;

    public event Callback EventClicked;
    
    public void Setup(int aIndex, bool aInteractable = true)
    {
        mPageIndex = aIndex;

        // Index 0 shows "1".
        mText.text = (mPageIndex+1).ToString();

        mButton.interactable = mIsInteractable = aInteractable;
        mButton.onClick.AddListener(OnClick);

        if (Book.Instance != null)
        {
            Xml.Page data = Book.Instance.GetPageData(aIndex);

            if (data != null)
            {
                if (data.gametype != "")
                {
                    mIsGame = true;
                }
            }
        }

        // The original sprite is captured only once, so a repeated Setup does not save the game
        // sprite in its place.
        if (mOriginalSprite == null)
        {
            mOriginalSprite = mImage.sprite;
        }

        if (mIsGame && mGameSprite != null)
        {
            mImage.sprite = mGameSprite;
        }
    }

    public void OnPageLoaded(int aIndex)
    {
        // The button is disabled for the current page and for any item set up as not interactable.
        mButton.interactable = (mPageIndex != aIndex && mIsInteractable);

        if (mIsGame)
        {
            if (mImage != null)
            {
                mImage.color = mPageIndex == aIndex ? mGameImageColorActive : mGameImageColorNormal;
            }
            if (mText != null)
            {
                mText.color = mPageIndex == aIndex ? mGameTextColorActive : mGameTextColorNormal;
            }

            if (mGameSprite != null)
            {
                // The current game page shows the original sprite; other game pages show the game
                // sprite.
                mImage.sprite = mPageIndex == aIndex ? mOriginalSprite : mGameSprite;
            }
        }
        else
        {
            if (mImage != null)
            {
                mImage.color = mPageIndex == aIndex ? mImageColorActive : mImageColorNormal;
            }
            if (mText != null)
            {
                mText.color = mPageIndex == aIndex ? mTextColorActive : mTextColorNormal;
            }
        }
    }

    public void OnClick()
    {
        EventClicked?.Invoke(mPageIndex);
    }
}
