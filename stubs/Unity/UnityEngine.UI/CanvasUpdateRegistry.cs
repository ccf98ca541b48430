// Stand-in for UnityEngine.UI's CanvasUpdateRegistry: elements registered for a graphic rebuild
// are rebuilt (PreRender, LatePreRender) once at the end of the frame's LateUpdate, as before
// Unity renders the canvas.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender, MaxUpdateValue }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public class CanvasUpdateRegistry
    {
        static readonly List<ICanvasElement> graphicQueue = new List<ICanvasElement>();
        public static bool RegisterCanvasElementForGraphicRebuild(ICanvasElement element) { if (!graphicQueue.Contains(element)) graphicQueue.Add(element); return true; }
        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element) => graphicQueue.Remove(element);
        internal static void PerformUpdate()
        {
            var queue = graphicQueue.ToArray();
            graphicQueue.Clear();
            foreach (var e in queue)
            {
                if (e.IsDestroyed()) continue;
                try { e.Rebuild(CanvasUpdate.PreRender); e.Rebuild(CanvasUpdate.LatePreRender); e.GraphicUpdateComplete(); }
                catch (System.Exception ex) { UnityStub.Host.Report(ex); }
            }
        }
    }
}
