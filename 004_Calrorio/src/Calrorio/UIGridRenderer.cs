/*
 * Draws a graph grid as a UI mesh: lineNumber + 1 horizontal and verticalNumber + 1 vertical bars
 * spread evenly over the rect. Every fifth horizontal bar keeps full alpha, the others are faded
 * by alphaMultiplier, and an optional highlighted horizontal line is drawn last. Each bar is one
 * quad, and the helpers return the next free vertex index.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Calrorio
{
	class UIGridRenderer : Graphic
	{
		public float lineWidth = 3;
		public Color importantColor;

		[Range(0.0f, 1.0f)]
		public float alphaMultiplier = 1;
		public int lineNumber = 50;
		public int verticalNumber = 50;
		public int mainVertical = 7;
		/// <summary>
		/// Fraction of the height for the highlighted line; it is drawn only when strictly between
		/// 0 and 1.
		/// </summary>
		public float importantLine = 0;

		float width;
		float height;
		Vector3 offset;

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();

			width = rectTransform.rect.width;
			height = rectTransform.rect.height;
			// Subtracting half the size maps (0,0) to the rect's lower-left corner when its pivot
			// is centred.
			offset = new Vector3(width, height)/2;

			int prevIndex = 0;
			for (int i = 0; i <= lineNumber; i++)
			{
				// With lineNumber 50 there are 51 lines, and i = 0, 5, ..., 50 (eleven of them)
				// keep full alpha.
				prevIndex = AddHorizontalLine(vh, (i / (float)lineNumber), prevIndex, i % 5 == 0, false);

			}

			for (int i = 0; i <= verticalNumber; i++)
			{
				prevIndex = AddVerticalLine(vh, i / (float)verticalNumber, prevIndex, false);
			}

			if (importantLine > 0 && importantLine < 1)
			{
				AddHorizontalLine(vh, importantLine, prevIndex, true, true);
			}

		}

		int AddHorizontalLine(VertexHelper vh, float value, int prevIndex, bool main, bool important = false)
		{
			UIVertex v = UIVertex.simpleVert;
			v.color = color;
			if (!main)
				v.color = new Color(color.r, color.g, color.b, color.a *alphaMultiplier);
			// importantColor replaces the whole color, alpha included, rather than tinting it.
			if (important)
				v.color = importantColor;			
			
			v.position = new Vector3(0, height * value - lineWidth / 2) - offset;
			vh.AddVert(v);
			v.position = new Vector3(0, height * value + lineWidth / 2) - offset;
			vh.AddVert(v);
			v.position = new Vector3(width, height * value + lineWidth / 2) - offset;
			vh.AddVert(v);
			v.position = new Vector3(width, height * value - lineWidth / 2) - offset;
			vh.AddVert(v);

			vh.AddTriangle(prevIndex, prevIndex + 1, prevIndex + 2);
			vh.AddTriangle(prevIndex + 2, prevIndex + 3, prevIndex);

			return prevIndex + 4;
		}

		int AddVerticalLine(VertexHelper vh, float value, int prevIndex, bool main)
		{
			UIVertex v = UIVertex.simpleVert;
			v.color = color;
			if (!main)
				v.color = new Color(color.r, color.g, color.b, color.a *alphaMultiplier);

			v.position = new Vector3(width * value - lineWidth / 2, 0) - offset;
			vh.AddVert(v);
			v.position = new Vector3(width * value + lineWidth / 2, 0) - offset;
			vh.AddVert(v);
			v.position = new Vector3(width * value + lineWidth / 2, height) - offset;
			vh.AddVert(v);
			v.position = new Vector3(width * value - lineWidth / 2, height) - offset;
			vh.AddVert(v);

			vh.AddTriangle(prevIndex, prevIndex + 1, prevIndex + 2);
			vh.AddTriangle(prevIndex + 2, prevIndex + 3, prevIndex);

			return prevIndex + 4;
		}
	}
}
