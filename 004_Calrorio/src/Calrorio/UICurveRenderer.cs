/*
 * Draws a smooth curve across its rect as a UI mesh. Four control heights become points one
 * rect-width apart. A Catmull-Rom spline is sampled in steps of 0.2 between the middle two points,
 * and each step becomes its own thick quad.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
	public class UICurveRenderer : Graphic
	{
		public float normalizedFirstValue = 0.5f, normalizedSecondValue = 1, normalizedThirdValue = 0.8f, normalizedFourthValue = 0.5f;
		public float lineWidth = 2;

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();

			float width = rectTransform.rect.width;
			float height = rectTransform.rect.height;

			UIVertex v = UIVertex.simpleVert;
			v.color = color;

			Vector3 offset = new Vector3(width, height)/ 2;
			// Only the second and third points sit on the rect's left and right edges; the outer
			// two, a full width beyond each side, shape the end slopes. Values are fractions of
			// the height from the bottom.
			Vector3 firstPosition = new Vector3(-1 * width, height * normalizedFirstValue) - offset;
			Vector3 secondPosition = new Vector3(0, height * normalizedSecondValue) - offset;
			Vector3 thirdPosition = new Vector3(1 * width, height * normalizedThirdValue) - offset;
			Vector3 forthPosition = new Vector3(2 * width, height * normalizedFourthValue) - offset;

			int prevIndex = 0;
			//Curve
			for (float t = 0; t < 1.0f; t += 0.2f)
			{
				var from = CatmullRomSpline(t, firstPosition, secondPosition, thirdPosition, forthPosition);
				var to = CatmullRomSpline(t + 0.2f, firstPosition, secondPosition, thirdPosition, forthPosition);
				prevIndex = CreateLine(vh, v, prevIndex, from, to);
			}
		}

		static Vector3 CatmullRomSpline(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
		{
			// Pyramid evaluation with uniform knots -1, 0, 1, 2: t = 0 returns p1 and t = 1
			// returns p2.
			Vector3 a = ((0 - t)/(0 - (-1)) * p0) + ((t - (-1))/(0 - (-1)) * p1);
			Vector3 b = ((1 - t)/(1 - 0) * p1) + ((t - 0)/(1 - 0) * p2);
			Vector3 c = ((2 - t)/(2 - 1) * p2) + ((t - 1)/(2 - 1) * p3);
			Vector3 d = ((1 - t)/(1 - (-1)) * a) + ((t - (-1))/(1 - (-1)) * b);
			Vector3 e = ((2 - t)/(2 - 0) * b) + ((t - 0)/(2 - 0) * c);
			return ((1 - t)/(1 - 0)) * d + ((t - 0)/(1 - 0)) * e;
		}

		int CreateLine(VertexHelper vh, UIVertex vertex, int startIndex, Vector3 from, Vector3 to)
		{
			// The half-width direction is rotated 90 degrees: from (0,0) to (10,0) with width 2
			// gives (0,1), so the corners are (0,±1) and (10,±1).
			Vector3 diff = (from - to).normalized * lineWidth / 2;
			diff = new Vector3(diff.y, -diff.x);

			vertex.position = from + diff;
			vh.AddVert(vertex);
			vertex.position = from - diff;
			vh.AddVert(vertex);
			vertex.position = to - diff;
			vh.AddVert(vertex);
			vertex.position = to + diff;
			vh.AddVert(vertex);
			vh.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
			vh.AddTriangle(startIndex + 2, startIndex + 3, startIndex);
			return startIndex + 4;
		}
	}
}
