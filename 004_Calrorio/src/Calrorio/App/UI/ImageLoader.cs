using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Calrorio.App.UI {
    /// <summary>
    /// Loads an image from a local file path through UnityWebRequest and hands the texture to a
    /// callback on completion.
    /// </summary>
    public class ImageLoader : MonoBehaviour {
        public delegate void Callback(Texture2D aTexture);

        public void Load(string aPath, Callback aCallback = null) {
            StartCoroutine(IELoadImage(aPath, aCallback));
        }

        public IEnumerator IELoadImage(string aPath, Callback aCallback = null) {
            // The path is prefixed with the file scheme, so it must be an absolute local path
            // without a scheme of its own.
            aPath = "file://" + aPath;

            UnityWebRequest lRequest = UnityWebRequestTexture.GetTexture(aPath);

            yield return lRequest.SendWebRequest();

            Texture2D lTexture = null;
            if (!lRequest.isNetworkError && !lRequest.isHttpError) {
                lTexture = DownloadHandlerTexture.GetContent(lRequest);

                if (lTexture != null) {
                    // Clamp stops edge pixels from bleeding in from the opposite side when the
                    // image is stretched.
                    lTexture.wrapMode = TextureWrapMode.Clamp;
                    lTexture.filterMode = FilterMode.Bilinear;

                    lTexture.Apply();
                }
            }

            // The callback always runs, with null when the request failed or yielded no texture,
            // so callers must handle null.
            aCallback?.Invoke(lTexture);
        }
    }
}
