/*
 * Draws one straight thick line as a UI mesh, from the left edge at normalizedFirstValue of the
 * height to the right edge at normalizedSecondValue. It then adds a filled dot of the line's width
 * at the right end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
	public class UILineRenderer : Graphic
	{
		public float normalizedFirstValue = 0.5f, normalizedSecondValue = 1;
		public float lineWidth = 2;

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();

			float width = rectTransform.rect.width;
			float height = rectTransform.rect.height;

			UIVertex v = UIVertex.simpleVert;
			v.color = color;

			Vector3 offset = new Vector3(width, height) / 2;
			Vector3 firstPosition = new Vector3(0, height * normalizedFirstValue) - offset;
			Vector3 secondPosition = new Vector3(width, height * normalizedSecondValue) - offset;

			Vector3 diff = (firstPosition - secondPosition).normalized * lineWidth / 2;
			diff = new Vector3(diff.y, -diff.x);

			v.position = firstPosition + diff;
			vh.AddVert(v);
			v.position = firstPosition - diff;
			vh.AddVert(v);
			v.position = secondPosition - diff;
			vh.AddVert(v);
			v.position = secondPosition + diff;
			vh.AddVert(v);

			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
			
			// The quad used vertices 0 to 3, so the dot's centre takes index 4.
			CreateCircle(vh, v, 4, secondPosition, lineWidth / 2);
		}

		static void CreateCircle(VertexHelper vh, UIVertex vertex, int startIndex, Vector3 position, float radius)
		{
			vertex.position = position;
			vh.AddVert(vertex);
			// After this, startIndex points at the first rim vertex. Thirteen rim vertices are
			// added, the last repeating the first at 2π, giving 12 fan triangles that close the
			// circle.
			int middleIndex = startIndex++;

			const int segment = 12;
			const float doublePi = Mathf.PI * 2;
			for (int i = 0; i <= segment; ++i)
			{
				float t = i / (float)segment * doublePi;
				vertex.position = position + new Vector3(Mathf.Sin(t), Mathf.Cos(t)) * radius;
				vh.AddVert(vertex);

				if (i > 0)
					vh.AddTriangle(middleIndex, startIndex + i - 1, startIndex + i);
			}
		}
	}
}
