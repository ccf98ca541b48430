// Stand-ins for the device plugins the app names: SimpleFileBrowser (the user cancels),
// NativeGallery (a device without the permission unless the caller sets it) and
// UniversalDeepLinking (links raised by the host through UnityStub.DeepLinks).
using System;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();
        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;
            public Filter(string name, params string[] extensions) { this.name = name; this.extensions = extensions; }
        }
        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters) { }
        /// <summary>The dialog opens and the user cancels it.</summary>
        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, bool allowMultiSelection = false, string initialPath = null, string title = "Save", string saveButtonText = "Save")
        {
            onCancel?.Invoke();
            return true;
        }
    }
}

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public enum PermissionType { Read = 0, Write = 1 }
    /// <summary>Set by the caller: what the device answers; a device without the permission by default.</summary>
    public static Permission DevicePermission = Permission.Denied;
    public static Permission CheckPermission(PermissionType type) => DevicePermission;
    public static Permission RequestPermission(PermissionType type) => DevicePermission == Permission.ShouldAsk ? Permission.Denied : DevicePermission;
    public static void OpenSettings() { }
    public delegate void MediaSaveCallback(bool success, string path);
    /// <summary>With the permission granted, writes the PNG under persistentDataPath/Gallery/album/.</summary>
    public static Permission SaveImageToGallery(UnityEngine.Texture2D image, string album, string filename, MediaSaveCallback callback = null)
    {
        string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Gallery", album, filename);
        if (DevicePermission == Permission.Granted)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, image.EncodeToPNG());
        }
        callback?.Invoke(DevicePermission == Permission.Granted, path);
        return DevicePermission;
    }
}

namespace NativeGalleryNamespace
{
    /// <summary>The plugin's helper namespace; the app imports it and uses nothing from it.</summary>
    public static class NGMediaCallbacks { }
}

namespace ImaginationOverflow.UniversalDeepLinking
{
    public class LinkActivation
    {
        public LinkActivation(string uri) { Uri = uri; }
        public string Uri { get; }
        public string RawQueryString => Uri.Contains("?") ? Uri.Substring(Uri.IndexOf('?') + 1) : "";
    }

    public delegate void LinkActivationHandler(LinkActivation s);

    public class DeepLinkManager
    {
        public static DeepLinkManager Instance { get; } = new DeepLinkManager();
        LinkActivationHandler handlers;
        LinkActivation pending;
        /// <summary>A link that came before anyone listened (the app opened by it) goes to the first listener.</summary>
        public event LinkActivationHandler LinkActivated
        {
            add { handlers += value; if (pending != null) { var p = pending; pending = null; value?.Invoke(p); } }
            remove { handlers -= value; }
        }
        internal void Activate(string uri)
        {
            var a = new LinkActivation(uri);
            if (handlers == null) pending = a;
            else foreach (LinkActivationHandler h in handlers.GetInvocationList()) { try { h(a); } catch (Exception e) { UnityStub.Host.Report(e); } }
        }
        internal void Clear() { pending = null; handlers = null; }
    }
}

namespace UnityStub
{
    /// <summary>Host side: the device opens the app with a link.</summary>
    public static class DeepLinks
    {
        public static void Activate(string url) => ImaginationOverflow.UniversalDeepLinking.DeepLinkManager.Instance.Activate(url);
        public static void ClearPending() => ImaginationOverflow.UniversalDeepLinking.DeepLinkManager.Instance.Clear();
    }
}
