// Stand-in for UnityEngine.UI's Image, RawImage, masks and mesh effects: they hold the sprite,
// texture and fill state and draw nothing. VertexHelper collects the vertices a graphic adds.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
        public override Texture mainTexture => (overrideSprite ?? m_Sprite)?.texture;
        public void SetNativeSize() { var s = overrideSprite ?? m_Sprite; if (s != null) rectTransform.sizeDelta = s.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => m_Texture;
        public void SetNativeSize() { if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height); }
    }

    public class Mask : EventSystems.UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : EventSystems.UIBehaviour { }
    public class GraphicRaycaster : EventSystems.UIBehaviour
    {
        public void Raycast(EventSystems.PointerEventData eventData, List<EventSystems.RaycastResult> resultAppendList) => EventSystems.EventSystem.Raycast(transform, eventData, resultAppendList);
    }

    public class VertexHelper : System.IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;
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
