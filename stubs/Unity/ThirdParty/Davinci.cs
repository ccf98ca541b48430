// Stand-in for the Davinci image loader: the fluent request the app builds, fetching the bytes for
// real (a file path or http through UnityWebRequest) and handing the target a blank texture of the
// image's size; the callbacks run in later frames in the order start, downloaded, texture
// loaded, loaded (or error).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Davinci
{
    string url;
    Image target;
    bool started, stopped;
    Action onStart, onDownloaded, onTextureLoaded, onLoaded;
    Action<string> onError;

    public static Davinci get() => new Davinci();
    public static string CreateMD5(string input) => Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(input ?? "")));

    public Davinci load(string url) { this.url = url; return this; }
    public Davinci into(Image image) { target = image; return this; }
    public Davinci withStartAction(Action action) { onStart = action; return this; }
    public Davinci withDownloadedAction(Action action) { onDownloaded = action; return this; }
    public Davinci withTextureLoadedAction(Action action) { onTextureLoaded = action; return this; }
    public Davinci withLoadedAction(Action action) { onLoaded = action; return this; }
    public Davinci withErrorAction(Action<string> action) { onError = action; return this; }
    /// <summary>
    /// Placeholder and fade time are ignored here and return the request unchanged; Davinci shows
    /// the placeholder image while the image loads and fades the loaded image in over that time.
    /// </summary>
    public Davinci setLoadingPlaceholder(Image placeholder) => this;
    public Davinci setFadeTime(float fadeTime) => this;

    /// <summary>No callback runs after Stop.</summary>
    public void Stop() => stopped = true;

    public void start()
    {
        if (started || stopped) return;
        started = true;
        if (string.IsNullOrEmpty(url)) { Fail("Url has not been set. Use 'load' funtion to set image url."); return; }
        if (target == null) { Fail("Target has not been set. Use 'into' function to set target component."); return; }
        onStart?.Invoke();
        if (url.StartsWith("http://") || url.StartsWith("https://"))
        {
            var req = UnityWebRequest.Get(url);
            req.SendWebRequest().completed += _ =>
            {
                if (req.result != UnityWebRequest.Result.Success) Fail(req.error);
                else Loaded(req.downloadHandler.data);
            };
        }
        else
        {
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            byte[] bytes = null;
            string error = null;
            try { bytes = File.ReadAllBytes(path); } catch (Exception e) { error = e.Message; }
            UnityStub.Host.Post(() => { if (error != null) Fail(error); else Loaded(bytes); });
        }
    }

    void Loaded(byte[] bytes)
    {
        if (stopped) return;
        onDownloaded?.Invoke();
        var tex = new Texture2D(2, 2);
        if (!tex.LoadImage(bytes)) { Fail("The downloaded data is not an image."); return; }
        onTextureLoaded?.Invoke();
        if (target == null) { Fail("Target has been destroyed."); return; }
        target.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        onLoaded?.Invoke();
    }

    void Fail(string error)
    {
        if (stopped) return;
        stopped = true;
        onError?.Invoke(error);
    }
}
