// Stand-in for UnityEngine.UI's Image, RawImage, masks and mesh effects: they hold the sprite,
// texture and fill state and draw nothing. VertexHelper collects the vertices a graphic adds.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class GraphicRaycaster : EventSystems.UIBehaviour
    {
        public void Raycast(EventSystems.PointerEventData eventData, List<EventSystems.RaycastResult> resultAppendList) => EventSystems.EventSystem.Raycast(transform, eventData, resultAppendList);
    }

    public class VertexHelper : System.IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
        /// <summary>
        /// Only positions, colors, the first UV channel and triangles are copied to the mesh,
        /// whereas Unity also fills normals, tangents and the further UV channels.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.vertices = verts.ConvertAll(v => v.position).ToArray();
            mesh.colors32 = verts.ConvertAll(v => v.color).ToArray();
            mesh.uv = verts.ConvertAll(v => v.uv0).ToArray();
            mesh.triangles = indices.ToArray();
        }
        public void Dispose() { }
    }
}
