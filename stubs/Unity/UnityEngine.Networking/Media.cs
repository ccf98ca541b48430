// Stand-in for UnityEngine.Networking's texture and audio requests and the legacy WWW class:
// the bytes are fetched for real; a texture is blank at the image's size, an audio clip holds a
// WAV file's samples (other formats: one silent second).
using System;
using System.IO;
using UnityEngine.Networking;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
        public bool isDone => request.isDone;
        public string error => request.isDone && request.result != UnityWebRequest.Result.Success ? request.error : null;
        public byte[] bytes => request.downloadHandler.data;
        public string text => request.downloadHandler.text;
        public override bool keepWaiting => !request.isDone;
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D mTexture;
        /// <summary>A blank texture of the image's size, or null when the data is not a PNG or JPEG.</summary>
        public Texture2D texture
        {
            get
            {
                if (mTexture == null && bytes != null) { var t = new Texture2D(2, 2); if (t.LoadImage(bytes)) mTexture = t; }
                return mTexture;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri), null);
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        AudioClip mClip;
        public DownloadHandlerAudioClip(string uri) { this.uri = uri; }
        public AudioClip audioClip => mClip ??= bytes == null ? null : AudioClip.FromBytes(Path.GetFileNameWithoutExtension(uri), bytes);
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }
}
