/*
 * Shows a loading screen with either a default view or a custom image that is loaded by GUID.
 * LoadTexture starts the load through ResourceHandler. OnTextureLoaded keeps the result as a
 * pending texture and raises EventLoadFinished. Show then swaps the pending texture in and chooses
 * which child screen is active. Clear resets the load flags and destroys both textures.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
    public class LoadingScreen: MonoBehaviour
    {
        public delegate void Callback();
        public event Callback EventLoadFinished;

        [HideInInspector]
        public RectTransform mTransform  = null;
        public RectTransform Transform { get { return mTransform; } }

        public Vector3 mPosition = Vector3.zero;
        public Vector2 mSize = Vector2.zero;
        public GameObject mDefaultScreen = null;
        public GameObject mCustomScreen = null;

        public RawImage mCustomImage = null;
        public Texture mTexture = null;
        public Texture mNewTexture = null;

        public bool mIsLoading = false;
        public bool mIsLoaded = false;
        /// <summary>
        /// This is true once a load finishes, and also when no load was started, so a caller
        /// waiting on it does not wait forever if LoadTexture was never called.
        /// </summary>
        public bool IsLoaded { get { return mIsLoaded || !mIsLoading; } }


        public void LoadTexture(string aGuid)
        {
            mIsLoading = true;
            mIsLoaded = false;
            ResourceHandler.Instance.LoadImage(aGuid, OnTextureLoaded, false);
        }

        public void OnTextureLoaded(string aGuid, Texture aTexture)
        {
            // The result is held apart from mTexture so the image now on screen stays until Show
            // swaps it in.
            mNewTexture = aTexture;
            mIsLoading = false;
            mIsLoaded = true;
            EventLoadFinished?.Invoke();
        }

        public void Show()
        {
            if(mTexture != null)
            {
                // The outgoing texture is destroyed before being replaced, since this component
                // owns every texture it shows.
                Destroy(mTexture);
            }
            mTexture = mNewTexture;
            mNewTexture = null;
            // Show/Hide custom image
            if (mCustomImage != null)
            {
                mCustomImage.texture = mTexture;
                // Size and position are applied only when there is a texture; with none, the
                // default screen is shown instead.
                if (mTexture != null)
                {
                    mCustomImage.GetComponent<RectTransform>().sizeDelta = mSize;
                    mCustomImage.GetComponent<RectTransform>().localPosition = mPosition;
                }
            }
            mDefaultScreen.SetActive(mTexture == null);
            mCustomScreen.SetActive(mTexture != null);

            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetSize(Vector2 aSize)
        {
            mSize = aSize;
        }

        public void SetPosition(Vector3 aPosition)
        {
            mPosition = aPosition;
        }

        public void Clear()
        {
            // With both flags false, IsLoaded reads true again.
            mIsLoading = false;
            mIsLoaded = false;
            mDefaultScreen.SetActive(true);
            mCustomScreen.SetActive(false);
            if (mTexture != null)
            {
                Destroy(mTexture);
            }
            if (mNewTexture != null)
            {
                Destroy(mNewTexture);
            }
        }
    }
}
