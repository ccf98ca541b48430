/*
 * Wraps an asynchronous image load through ResourceHandler. Load marks the loader busy and hands
 * over OnTextureLoaded as the callback, which stores the texture, updates the flags and raises
 * EventLoadFinished. Listeners get that event on every Load call, including one refused because a
 * load is already running or the id is unknown. Clear releases the texture unless mKeepTexture is
 * set, and resets all flags.
 */
using UnityEngine;

using LDB = Calrorio.DataConnection.LocalDb;

namespace Calrorio
{
    [System.Serializable]
    public class TextureLoader
    {
        public delegate void Callback();
        public event Callback EventLoadFinished;

        [UnityEngine.SerializeField]
        protected bool mHasTexture = false;

        Texture mTexture = null;
        /// <summary>
        /// True when no texture is expected or the load has completed, so an unused loader never
        /// blocks readiness.
        /// </summary>
        public bool IsReady { get { return !mHasTexture || mIsLoaded; } }
        public Texture Texture { get { return mTexture; } }
        
        [UnityEngine.SerializeField]
        protected bool mIsLoading = false;
        public bool IsLoading { get { return mIsLoading; } }

        [UnityEngine.SerializeField]
        protected bool mIsLoaded = false;
        public bool IsLoaded { get { return mIsLoaded; } }

        public bool mKeepTexture = false; //don't store textures normally as they can be quickly loaded from local cache.

        public void Load(string aGuid)
        {
            if(mIsLoading || ResourceHandler.Instance.Get(aGuid) == null)
            {
                if (EventLoadFinished != null) EventLoadFinished();

                return;
            }

            mIsLoading = true;
            mIsLoaded = false;
            mHasTexture = true;
            ResourceHandler.Instance.LoadImage(aGuid, OnTextureLoaded, mKeepTexture);
        }

        public void OnTextureLoaded(string aGuid, Texture aTexture)
        {
            mTexture = aTexture;
            
            mIsLoading = false;
            mIsLoaded = true;
            // After a load, mHasTexture reports whether a texture actually arrived.
            mHasTexture = mTexture != null; // If we have a texture set from the editor we can pretend that this part is real.

            if (EventLoadFinished != null) EventLoadFinished();
        }

        public void Clear()
        {
            if (!mKeepTexture)
            {
                GameObject.Destroy(mTexture);
            }
            mTexture = null;
            mHasTexture = false;
            mIsLoaded = false;
            mIsLoading = false;
        }
    }
}
