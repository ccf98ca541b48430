/*
 * Keeps the resource entries of one book directory and loads their image and audio files on
 * demand. Set supplies the directory and the parsed entry list. Lookups, size sums and edits then
 * scan that list by guid or type, and each file path is the directory joined with an entry's
 * relative path. LoadImage and LoadAudio return a cached asset when allowed, or read the file in a
 * UnityWebRequest coroutine that fills the shared caches through the static Instance. Files on
 * disk are moved, deleted or overwritten only when IsInsideDirectory places the path under the
 * book directory.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Calrorio
{
    // Loads/Unloads and returns resources from the book file.
    public class ResourceHandler : MonoBehaviour
    {
        bool mIsEditor = false;

        /// <summary>
        /// Assigned in Awake. The static loader coroutines add to the caches through it, so it must
        /// be set before any load finishes.
        /// </summary>
        public static ResourceHandler Instance;

        /// <summary>
        /// Entries from the last Set. Reset sets it to null; after that, lookups return null, empty
        /// or zero, and Add and Remove do nothing.
        /// </summary>
        public List<Xml.Resource>           mResources       = new List<Xml.Resource>();
        /// <summary>
        /// Every resource path is resolved against this directory. IsInsideDirectory treats an
        /// empty value as the working directory.
        /// </summary>
        public string                       mDirectory       = "";
        /// <summary>
        /// Textures cached by guid when loaded with aKeepLoaded true. UnloadResources and
        /// ReloadResource destroy the textures they remove from here.
        /// </summary>
        public Dictionary<string, Texture2D>    mLoadedImages    = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Clips cached by guid under the same rules as the texture cache.
        /// </summary>
        public Dictionary<string, AudioClip>    mLoadedClips     = new Dictionary<string, AudioClip>();

        /// <summary>
        /// False only after Reset, because a new handler starts with an empty, non-null list.
        /// </summary>
        public bool HasResources { get { return (mResources != null); } }

        public delegate void Callback();
        public delegate void StringCallback( string aGuid );
        /// <summary>
        /// Raised with a guid after Rename, after Replace when nothing was cached, or when a cached
        /// asset finishes reloading.
        /// </summary>
        public event StringCallback EventResourceChanged;

        Xml.Resources       mXml;
        public Xml.Resources Xml      { get { return mXml; } }


        public delegate void TextureCallback( string aGuid, Texture aTexture );
        public delegate void ClipCallback( string aGuid, AudioClip aClip );

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Drops the entry list, then unloads every cached asset the current page does not use.
        /// With no current page, all cached assets are destroyed.
        /// </summary>
        public void Reset()
        {
            mResources = null;
            UnloadResources();
        }

        /// <summary>
        /// Expects Set to have run, since it indexes mResources directly. For each entry it removes
        /// the type's folder name from the path, moving the file to match, and then logs entries
        /// whose file is missing.
        /// </summary>
        public void ValidateResources()
        {
            for( int i = 0; i < mResources.Count; ++i )
            {
                Xml.Resource lResource = mResources[i];
                switch( lResource.Type )
                {
                    case ResourceType.Image:
                    {
                        // Both separators are tried, so "image/cover.png" and "image\cover.png"
                        // both become "cover.png".
                        ClearResourcePath( lResource, "image/" );
                        ClearResourcePath( lResource, "image\\" );
                        break;
                    }
                    case ResourceType.Video:
                    {
                        ClearResourcePath( lResource, "video/" );
                        ClearResourcePath( lResource, "video\\" );
                        break;
                    }
                    case ResourceType.AudioClip:
                    {
                        ClearResourcePath( lResource, "audio/" );
                        ClearResourcePath( lResource, "audio\\" );
                        break;
                    }
                }

                // Checked after flattening, so the test uses the updated path.
                string lAbsoluteResourcePath = Path.Combine( mDirectory, lResource.path );
                if( !File.Exists( lAbsoluteResourcePath ) )
                {
                    if( Log.Instance != null )
                    {
                        Log.Instance.AddEntry( "Resource file doesn't exist!", lResource.name );
                    }
                }
            }
        }

        /// <summary>
        /// Removes every occurrence of aFolderPrefix, not only a leading one: "image/a/image/b.png"
        /// becomes "a/b.png". The file moves only when it exists at the old path and both paths
        /// resolve inside the book directory. The stored path changes even without a move, and
        /// ValidateResources then logs it if nothing is at the new path.
        /// </summary>
        void ClearResourcePath( Xml.Resource aResource, string aFolderPrefix )
        {
            if( aResource.path.Contains( aFolderPrefix ) == false )
                return;
            
            string lOldPath = Path.Combine( mDirectory, aResource.path );
            string lNewPath = Path.Combine( mDirectory, aResource.path.Replace( aFolderPrefix, "" ) );
            if( File.Exists( lOldPath )
            &&  IsInsideDirectory( lOldPath )
            &&  IsInsideDirectory( lNewPath ) )
            {
                File.Move( lOldPath, lNewPath );
            }

            aResource.path = aResource.path.Replace( aFolderPrefix, "" );
        }

        /// <summary>
        /// Resolves the book directory and aPath to absolute form, collapsing parts such as "..",
        /// and compares by prefix while ignoring case. A null or empty path always fails.
        /// </summary>
        bool IsInsideDirectory( string aPath )
        {
            if( string.IsNullOrEmpty( aPath ) )
                return false;

            string lBase = Path.GetFullPath( string.IsNullOrEmpty( mDirectory ) ? "." : mDirectory );
            // The trailing separator keeps sibling folders out: with base "/books/a",
            // "/books/ab/x.png" fails because the base becomes "/books/a/".
            if( lBase.EndsWith( Path.DirectorySeparatorChar.ToString() ) == false
            &&  lBase.EndsWith( Path.AltDirectorySeparatorChar.ToString() ) == false )
            {
                lBase += Path.DirectorySeparatorChar;
            }

            string lFullPath = Path.GetFullPath( aPath );
            return lFullPath.StartsWith( lBase, System.StringComparison.OrdinalIgnoreCase );
        }

        /// <summary>
        /// True when the guid has a cached texture or clip, whether or not the entry is still in
        /// the list.
        /// </summary>
        public bool IsAlreadyLoaded( string aGuid )
        {
            if( mLoadedImages.ContainsKey( aGuid ) )
                return true;

            if( mLoadedClips.ContainsKey( aGuid ) )
                return true;

            return false;
        }

        /// <summary>
        /// Collects the guids used by the current page: resource lists of layers other than text
        /// and video, plus audio effects that have a clip. It destroys each cached asset outside
        /// that set and then asks Unity to free unused assets. If the page uses nothing, or there
        /// is no page, the set is empty and both caches are emptied.
        /// </summary>
        public void UnloadResources()
        {
            List<string> lResourcesInUse = new List<string>();
            Page lActivePage = Book.Instance?.CurrentPage;
            if( lActivePage != null )
            {
                List<Layer> lLayers = lActivePage.GetLayers();
                foreach( Layer lLayer in lLayers )
                {
                    // Text and video layers are skipped, so anything they reference is not
                    // protected from unloading.
                    if( lLayer.Type == Layer.LayerType.Text
                    ||  lLayer.Type == Layer.LayerType.Video )
                        continue;
                    lResourcesInUse.AddRange( lLayer.Data.resources );
                }
                List<AudioEffect> lEffects = lActivePage.GetAudioEffects();
                foreach( AudioEffect lEffect in lEffects )
                {
                    if( lEffect.HasClip == true )
                        lResourcesInUse.Add( lEffect.Resource );
                }
            }

            List<string> lToUnload = new List<string>();

            foreach( KeyValuePair<string, Texture2D> lEntry in mLoadedImages )
            {
                if( lResourcesInUse.Count > 0
                &&  lResourcesInUse.Contains( lEntry.Key ) == true )
                {
                    continue;
                }

                if( lEntry.Value != null )
                    Destroy( lEntry.Value );
                lToUnload.Add( lEntry.Key );
            }
            // A dictionary can't change while it is enumerated, so collected keys are removed
            // afterwards. When nothing is in use, every entry was destroyed above and Clear is
            // enough.
            if( lResourcesInUse.Count > 0 )
            {
                foreach( string lEntry in lToUnload )
                {
                    if( mLoadedImages.ContainsKey( lEntry ) == true )
                    {
                        mLoadedImages.Remove( lEntry );
                    }
                }
                // Emptied so that the clip pass starts its own removal list.
                lToUnload.Clear();
            }
            else
            {
                mLoadedImages.Clear();
            }

            foreach( KeyValuePair<string, AudioClip> lEntry in mLoadedClips )
            {
                if( lResourcesInUse.Count > 0
                &&  lResourcesInUse.Contains( lEntry.Key ) == true )
                {
                    continue;
                }

                if( lEntry.Value != null )
                    Destroy( lEntry.Value );
                lToUnload.Add( lEntry.Key );
            }

            if( lResourcesInUse.Count > 0 )
            {
                foreach( string lEntry in lToUnload )
                {
                    if( mLoadedClips.ContainsKey( lEntry ) == true )
                    {
                        mLoadedClips.Remove( lEntry );
                    }
                }
            }
            else
            {
                mLoadedClips.Clear();
            }

            // Releases assets that nothing references any more, including the ones just destroyed.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Must run before lookups. The list is taken from aResources by reference, so Add and
        /// Remove edit aResources.list itself. The additional fonts are then rebuilt for the new
        /// book.
        /// </summary>
        public void Set( string aDirectory, Xml.Resources aResources, bool aEditor = false )
        {
            mDirectory = aDirectory;
            mXml = aResources;
            mResources = mXml.list;
            mIsEditor = aEditor;

            AdditionalFontConfig.Instance.ClearAdditionalFonts();
            AdditionalFontConfig.Instance.UpdateAdditionalFonts( true );
        }

        /// <summary>
        /// Linear search that returns the first entry with a matching guid. A missing file is only
        /// logged, and the entry is still returned. Returns null for an unknown guid or after
        /// Reset.
        /// </summary>
        public Xml.Resource Get( string aGuid )
        {
            if( mResources == null )
                return null;

            foreach( Xml.Resource lResource in mResources )
            {
                if( lResource.guid == aGuid )
                {
                    string lAbsoluteResourcePath = Path.Combine( mDirectory, lResource.path );
                    if( !File.Exists( lAbsoluteResourcePath ) )
                    {
                        if( Log.Instance != null )
                        {
                            Log.Instance.AddEntry( "Resource file doesn't exist!", lResource.name );
                        }
                    }
                    return lResource;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as Get, but returns the absolute path even when the file is missing. An
        /// unknown guid gives "", which makes Replace skip.
        /// </summary>
        public string GetFilePath( string aGuid )
        {
            if( mResources == null )
                return "";

            foreach( Xml.Resource lResource in mResources )
            {
                if( lResource.guid == aGuid )
                {
                    string lFilePath = Path.Combine( mDirectory, lResource.path );
                    if( !File.Exists( lFilePath ) )
                    {
                        if( Log.Instance != null )
                        {
                            Log.Instance.AddEntry( "Resource file doesn't exist!", lResource.name );
                        }
                    }

                    return lFilePath;
                }
            }

            return "";
        }

        public List<Xml.Resource> GetList()
        {
            return mResources;
        }

        public List<Xml.Resource> GetByType( ResourceType aType )
        {
            return GetByType( (int)aType );
        }

        public List<Xml.Resource> GetByType( int aType )
        {
            // A new list on each call, empty rather than null when nothing matches or after Reset.
            List<Xml.Resource> lResources = new List<Xml.Resource>();
            if( mResources == null )
                return lResources;

            foreach( Xml.Resource lResource in mResources )
            {
                if( lResource.type == aType )
                {
                    lResources.Add( lResource );
                }
            }

            return lResources;
        }

        /// <summary>
        /// Sums the size field of every entry. Replace stores sizes in megabytes, so a
        /// 3,145,728-byte file adds 3.0.
        /// </summary>
        public float GetSize()
        {
            if( mResources == null )
                return 0;

            float lSize = 0;

            foreach( Xml.Resource lResource in mResources )
            {
                lSize += lResource.size;
            }

            return lSize;
        }

        public float GetSizeByType( ResourceType aType )
        {
            return GetSizeByType( (int)aType );
        }

        public float GetSizeByType( int aType )
        {
            if( mResources == null )
                return 0;

            float lSize = 0;

            foreach( Xml.Resource lResource in mResources )
            {
                if( lResource.type == aType )
                {
                    lSize += lResource.size;
                }
            }

            return lSize;
        }

        /// <summary>
        /// Unlike Get, this neither checks the file on disk nor logs.
        /// </summary>
        public bool Exists( string aGuid )
        {
            if( mResources == null )
                return false;

            foreach( Xml.Resource lResource in mResources ) if( aGuid == lResource.guid ) return true;
            return false;
        }

        /// <summary>
        /// Ignored after Reset. List.Contains uses the entry type's equality, so adding the same
        /// object again is skipped.
        /// </summary>
        public void Add( Xml.Resource aResource )
        {
            if( mResources == null )
                return;

            if( mResources.Contains( aResource ) == false )
            {
                mResources.Add( aResource );
            }
        }

        public void Remove( string aGuid )
        {
            if( mResources == null )
                return;

            // Goes through Get, which logs if the file is already missing.
            Xml.Resource lResource = Get( aGuid );

            if( lResource != null )
            {
                Remove( lResource );
            }
        }

        /// <summary>
        /// Deletes the file only when it exists and resolves inside the book directory, but drops
        /// the entry from the list either way. Cached assets under the guid stay in the caches.
        /// </summary>
        public void Remove( Xml.Resource aResource )
        {
            if( mResources == null )
                return;

            if( mResources.Contains( aResource ) == false )
            {
                return;
            }

            string lAbsoluteFilePath = Path.Combine( mDirectory, aResource.path );

            if( File.Exists( lAbsoluteFilePath ) == true
            &&  IsInsideDirectory( lAbsoluteFilePath ) )
            {
                File.Delete( lAbsoluteFilePath );
            }

            mResources.Remove( aResource );
        }

        /// <summary>
        /// Changes only the display name; the file and its path stay the same.
        /// </summary>
        public void Rename( string aGuid, string aNewName )
        {
            Xml.Resource lResource = Get( aGuid );

            if( lResource == null )
                return;

            lResource.name = aNewName;

            EventResourceChanged?.Invoke( aGuid );
        }

        /// <summary>
        /// Calls aCallback with ("", null) for an empty or unknown guid or a missing file. With
        /// aKeepLoaded true and a cached texture, it calls back at once with that texture;
        /// otherwise it calls back later from the coroutine. With aKeepLoaded false, a new texture
        /// is read on each call and never cached, so UnloadResources does not destroy it.
        /// </summary>
        public void LoadImage( string aGuid, TextureCallback aCallback, bool aKeepLoaded = true )
        {
            if( string.IsNullOrEmpty( aGuid ) )
            {
                aCallback?.Invoke( "", null );
                return;
            }

            Xml.Resource lResource = Get( aGuid );

            if( lResource == null )
            {
                aCallback?.Invoke( "", null );
                return;
            }

            if( aKeepLoaded == true )
            {
                if( mLoadedImages.ContainsKey( aGuid ) == true )
                {
                    aCallback?.Invoke( aGuid, mLoadedImages[aGuid] );
                    return;
                }
            }

            string lPath = Path.Combine( mDirectory, lResource.path );

            if( File.Exists( lPath ) == false )
            {
                aCallback?.Invoke( "", null );

                if( Log.Instance != null )
                {
                    Log.Instance.AddEntry( "Resource [" + lResource.name + "] can't be loaded, file is missing!", aGuid );
                }

                return;
            }

            StartCoroutine( IELoadImage( aGuid, lPath, aCallback, aKeepLoaded ) );
        }

        static IEnumerator IELoadImage( string aGuid, string aPath, TextureCallback aCallback, bool aKeepLoaded = true )
        {
            aPath = "file://" + aPath;

            UnityWebRequest lRequest = UnityWebRequestTexture.GetTexture( aPath );

            yield return lRequest.SendWebRequest();

            if( lRequest.isNetworkError || lRequest.isHttpError )
            {
                Debug.Log( lRequest.error + "! Path : " + aPath );
                if( Log.Instance != null )
                {
                    Log.Instance.AddEntry( "Image from path [" + aPath + "] can't be loaded, file is missing!", aGuid );
                }
                aCallback?.Invoke( "", null );
            }
            else
            {
                Texture2D lTexture = DownloadHandlerTexture.GetContent( lRequest );
                if( lTexture != null )
                {
                    lTexture.wrapMode = TextureWrapMode.Clamp;
                    lTexture.filterMode = FilterMode.Trilinear;
                    lTexture.Apply();
                }

                // If two loads of the same guid run at once, the first to finish is cached. The
                // later texture still goes to its own callback but is not stored.
                if( aKeepLoaded == true
                &&  Instance.mLoadedImages.ContainsKey( aGuid ) == false )
                {
                    Instance.mLoadedImages.Add( aGuid, lTexture );
                }

                aCallback?.Invoke( aGuid, lTexture );
            }
        }

        /// <summary>
        /// Same checks and caching flow as LoadImage, using the clip cache.
        /// </summary>
        public void LoadAudio( string aGuid, ClipCallback aCallback, bool aKeepLoaded = true )
        {
            if( string.IsNullOrEmpty( aGuid ) )
            {
                aCallback?.Invoke( "", null );
                return;
            }

            Xml.Resource lResource = Get( aGuid );

            if( lResource == null )
            {
                aCallback?.Invoke( "", null );
                return;
            }

            if( aKeepLoaded == true )
            {
                if( mLoadedClips.ContainsKey( aGuid ) == true )
                {
                    aCallback?.Invoke( aGuid, mLoadedClips[aGuid] );
                    return;
                }
            }

            string lPath = Path.Combine( mDirectory, lResource.path );

            if( File.Exists( lPath ) == false )
            {
                aCallback?.Invoke( "", null );

                if( Log.Instance != null )
                {
                    Log.Instance.AddEntry( "Resource [" + lResource.name + "] can't be loaded, file is missing!", aGuid );
                }

                return;
            }

            StartCoroutine( IELoadAudio( aGuid, lPath, aCallback, aKeepLoaded ) );
        }

        /// <summary>
        /// The AudioType comes from the extension by exact, case-sensitive match. Any other
        /// extension, including ".MP3" or ".WAV", is decoded as Ogg Vorbis.
        /// </summary>
        static IEnumerator IELoadAudio( string aGuid, string aPath, ClipCallback aCallback, bool aKeepLoaded = true )
        {
            aPath = "file://" + aPath;            

            AudioType lType = AudioType.OGGVORBIS;
            string lExtension = Path.GetExtension(aPath);
            switch (lExtension)
            {
                case ".ogg":
                    {
                        lType = AudioType.OGGVORBIS;
                        break;
                    }
                case ".mp3":
                    {
                        lType = AudioType.MPEG;
                        break;
                    }
                case ".wav":
                    {
                        lType = AudioType.WAV;
                        break;
                    }

                default:
                    lType = AudioType.OGGVORBIS;
                    break;
            }

            UnityWebRequest lRequest = UnityWebRequestMultimedia.GetAudioClip( aPath, lType );

            yield return lRequest.SendWebRequest();

            if( lRequest.isNetworkError || lRequest.isHttpError )
            {
                if( Log.Instance != null )
                {
                    Log.Instance.AddEntry( "AudioClip from path [" + aPath + "] can't be loaded, file is missing!", aGuid );
                }
                aCallback?.Invoke( "", null );
            }
            else
            {
                // Stored only if no clip for this guid was cached while the request ran.
                AudioClip lClip = DownloadHandlerAudioClip.GetContent( lRequest );

                if( aKeepLoaded == true
                &&  Instance.mLoadedClips.ContainsKey( aGuid ) == false )
                {
                    Instance.mLoadedClips.Add( aGuid, lClip );
                }

                aCallback?.Invoke( aGuid, lClip );
            }
        }

        public void Replace( string aGuid, string aPath )
        {
            string lSource = aPath.Replace( "file://", "" );
            lSource = lSource.Replace( "%20", " " );
            string lDestination = GetFilePath( aGuid );

            if( lDestination != lSource
            &&  IsInsideDirectory( lDestination ) )
            {
                File.Copy( lSource, lDestination, true );
                FileInfo info = new FileInfo( lSource );

                Xml.Resource lResource = Get( aGuid );
                // The display name follows the source file name, while the file on disk keeps its
                // old name.
                lResource.name = Path.GetFileName( lSource );
                // Megabytes: 524,288 bytes gives 0.5.
                lResource.size = info.Length / 1024f / 1024f;

                // A cached asset is reloaded, and the event is raised when loading finishes. With
                // nothing cached, the event is raised now.
                if (ShouldReloadResource(lResource.Type, aGuid))
                {
                    ReloadResource( aGuid );
                }
                else 
                {
                    EventResourceChanged?.Invoke( aGuid );
                }
            }
        }

        /// <summary>
        /// Only images and clips are cached, and only a cached one needs reloading.
        /// </summary>
        bool ShouldReloadResource( ResourceType aType, string aGuid )
        {
            if( aType == ResourceType.AudioClip )
            {
                return mLoadedClips.ContainsKey( aGuid );
            }

            if( aType == ResourceType.Image )
            {
                return mLoadedImages.ContainsKey( aGuid );
            }

            return false;
        }

        // Call if the file was replaced
        void ReloadResource( string aGuid )
        {
            // Expects the guid to exist, since the result is used without a null check.
            Xml.Resource lResource = Get( aGuid );
            
            switch( lResource.Type )
            {
                case ResourceType.Video:
                {
                    break;
                }
                case ResourceType.Image:
                {
                    if( mLoadedImages.ContainsKey( aGuid ) == false )
                        return;

                    // The old object is destroyed and its entry removed first, so LoadImage can't
                    // return the stale cached texture and reads the replaced file instead.
                    if( mLoadedImages[aGuid] != null )
                        Destroy( mLoadedImages[aGuid] );
                    mLoadedImages.Remove( aGuid );
                    LoadImage( aGuid, OnImageReloaded );
                    break;
                }
                case ResourceType.AudioClip:
                {
                    if( mLoadedClips.ContainsKey( aGuid ) == false )
                        return;

                    if( mLoadedClips[aGuid] != null )
                        Destroy( mLoadedClips[aGuid] );
                    mLoadedClips.Remove( aGuid );
                    LoadAudio( aGuid, OnClipReloaded );
                    break;
                }
            }
        }       

        /// <summary>
        /// If the reload fails, this receives an empty guid, so the event fires with "".
        /// </summary>
        void OnImageReloaded( string aGuid, Texture aImage )
        {
            EventResourceChanged?.Invoke( aGuid );
        }
        void OnClipReloaded( string aGuid, AudioClip aClip )
        {
            EventResourceChanged?.Invoke( aGuid );
        }
    }
}
