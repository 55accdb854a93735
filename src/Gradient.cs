/*
 * UI mesh effect that recolors each six-vertex group of the UI triangle stream, giving three of
 * the vertices one color and the other three a second color, then rebuilds the mesh from the
 * changed list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Gradient : BaseMeshEffect
{
	[SerializeField]	
	private Color32 topColor = Color.white;
	
	[SerializeField]	
	private Color32 bottomColor = Color.black;
	
	[Range(0, 1)]
	public float Offset = 0.5f;
	
	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
			return;
		
		List<UIVertex> vertexList = new List<UIVertex>();
		
		vh.GetUIVertexStream(vertexList);
		
		
		
		ModifyVertices(vertexList);
		
		
		vh.Clear();
		vh.AddUIVertexTriangleStream(vertexList);
	}
	
	public void ModifyVertices(List<UIVertex> vertexList)
	{
		if (!IsActive())
			return;	
		
		for (int i = 0; i <vertexList.Count; i++)
		{    
			if (i % 6 == 0 || i % 6 == 1 || i % 6 == 5)
			{
				UIVertex uiVertex = vertexList[i];
				// Color.Lerp clamps t to the range 0 to 1. At Offset 0.5 this t is 1 and the
				// second t is also 1, so the first set of vertices gets topColor and the second
				// set gets bottomColor.
				uiVertex.color = Color.Lerp (bottomColor, topColor, Offset-0.5f+1);
				vertexList[i] = uiVertex;
			}
			
			if (i % 6 == 2 || i % 6 == 3 || i % 6 == 4)
			{
				UIVertex uiVertex = vertexList[i];
				uiVertex.color = Color.Lerp (topColor, bottomColor, 1f-Offset-0.5f+1f);
				vertexList[i] = uiVertex;
			}
		}
	}

	public void ChangeColor(Color32 top, Color32 bottom) {
		topColor = top;
		bottomColor = bottom;
	}
}
