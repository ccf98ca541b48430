/*
 * Plays a tutorial video for the current panel of a scroll snap. Clips are loaded from Resources
 * and drawn into a render texture chosen for mobile or tablet. OnEnable clears both textures,
 * shows a spinner and starts LoadVideoClip for panel 0. ClearVideoOutputs loads the clip for the
 * scroll snap's target panel, and OnMobileRefresh reloads the current one. Once the player is
 * playing, the coroutine hides the spinner and then hides the placeholders of the panel being
 * shown.
 */
using Calrorio.DataConnection;
using DanielLochner.Assets.SimpleScrollSnap;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

namespace Calrorio.App.UI
{
    public class DynamicVideoSource : MonoBehaviour, IMobileRefreshEvent
    {
        private VideoPlayer mPlayer;
        private VideoClip currentVideoClip;
        private int panelIndex;

        [SerializeField] private string videoSourceFolderName;
        [SerializeField] private SimpleScrollSnap mScrollSnap;
        [SerializeField] private RenderTexture videoRenderTextureTablet;
        [SerializeField] private RenderTexture videoRenderTextureMobile;
        [SerializeField] private GameObject loaderSpinner;
        /// <summary>
        /// Read in pairs, two per panel: panel i uses entries 2i and 2i+1.
        /// </summary>
        [SerializeField] private GameObject[] placeholders;
        


        private void OnEnable()
        {
            placeholders[0].SetActive(false);
            placeholders[1].SetActive(false);

            // Both textures are cleared so that no frame left from earlier playback shows before
            // the new clip renders.
            ClearOutRenderTexture(videoRenderTextureMobile);
            ClearOutRenderTexture(videoRenderTextureTablet);

            if (loaderSpinner != null)
                loaderSpinner.SetActive(true);

            if (string.IsNullOrEmpty(videoSourceFolderName))
            {
                Debug.LogError("[DynamicVideoSource.cs] Error: You must specify the route directory for the app tutorial videos! You can do it in the VideoPlayer gameObject of the related screen.");
                return;
            }
            // Reset and fetched before the coroutine, whose first step runs at once.
            panelIndex = 0;

            mPlayer = GetComponent<VideoPlayer>();
            // StartCoroutine needs an active object, hence this check here and before the other
            // coroutine starts.
            if (isActiveAndEnabled)
            {
                StartCoroutine(LoadVideoClip());
            }
            mScrollSnap.ResetSimpleScrollSnap();
            mPlayer.clip = currentVideoClip;
            SetupRenderTexture();
        }

        private void OnDisable()
        {
            videoRenderTextureMobile.Release();
            videoRenderTextureTablet.Release();
            
            currentVideoClip = null;
            mPlayer.clip = null;
        }

        public void ClearOutRenderTexture(RenderTexture renderTexture)
        {
            // The active render texture is saved and put back, so clearing the target leaves other
            // rendering unaffected.
            RenderTexture rt = RenderTexture.active;
            RenderTexture.active = renderTexture;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = rt;
        }

        /// <summary>
        /// Loads clip number panelIndex + 1 from the mobile or the regular folder. For example,
        /// with folder name F, panel 0 on a mobile device loads "app-tutorial-videos/mobile/F/1"
        /// and elsewhere "app-tutorial-videos/F/1". It then waits for the player to start before
        /// updating the spinner and placeholders.
        /// </summary>
        private IEnumerator LoadVideoClip()
        {
            // Frees the previous clip before the next one is loaded.
            if (currentVideoClip != null)
                Resources.UnloadAsset(currentVideoClip);

            // setting routes up
            if (Mobile.IsMobile())
                currentVideoClip = Resources.Load<VideoClip>("app-tutorial-videos/mobile/" + videoSourceFolderName + "/" + (panelIndex + 1));
            else
                currentVideoClip = Resources.Load<VideoClip>("app-tutorial-videos/" + videoSourceFolderName + "/" + (panelIndex + 1));

            while (currentVideoClip == null)
            {
                yield return null;
            }

            if (mPlayer != null)
            {
                mPlayer.clip = currentVideoClip;
                SetupRenderTexture();
            }

            if (mPlayer != null && loaderSpinner != null)
            {
                yield return new WaitUntil(() => mPlayer.isPlaying);
                if (loaderSpinner.activeSelf)
                    loaderSpinner.SetActive(false);
                yield return new WaitForSeconds(0.5f);
                ApplyPlaceholderRefresh();
            }
        }

        public void SetupRenderTexture()
        {
            if (mPlayer == null)
                return;

            if (!mPlayer.isActiveAndEnabled)
                return;

            // Set mobile or regular render texture
            if (Mobile.IsMobile())
                mPlayer.targetTexture = videoRenderTextureMobile;
            else
                mPlayer.targetTexture = videoRenderTextureTablet;
        }

        public void ApplyPlaceholderRefresh()
        {
            for (int i = 0; i < placeholders.Length; i++)
            {
                // Only the entry matching panelIndex acts, so when panelIndex is at or past the
                // placeholder count nothing changes.
                if (i == panelIndex)
                {
                    foreach (GameObject g in placeholders)
                    {
                        // Every placeholder is re-laid out for the screen size and needs a
                        // MobileVisibility component. After that, only the shown panel's pair is
                        // hidden; for example, panel 1 hides entries 2 and 3.
                        g.GetComponent<MobileVisibility>().ApplyByScreenSize();
                    }
                    placeholders[i * 2].SetActive(false);
                    placeholders[(i * 2) + 1].SetActive(false);
                    
                }
            }
        }

        public void ClearVideoOutputs()
        {
            if (mScrollSnap.TargetPanel != mScrollSnap.NumberOfPanels)
            {
                if (isActiveAndEnabled)
                {
                    panelIndex = mScrollSnap.TargetPanel;
                    StartCoroutine(LoadVideoClip());
                }
            }
        }

        public void OnMobileRefresh()
        {
            // Dropping the reference first means LoadVideoClip does not unload the old clip and
            // instead loads afresh from the path for the current device type.
            currentVideoClip = null;

            if (isActiveAndEnabled)
            {
                StartCoroutine(LoadVideoClip());
            }
        }
    }
}
