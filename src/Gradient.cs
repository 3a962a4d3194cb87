/*
 * UI mesh effect that colors each vertex between `bottomColor` and `topColor` according to its
 * height within the mesh's vertical extent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{

	public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;
	
	public override void ModifyMesh(VertexHelper helper)
	{
		if (!IsActive() || helper.currentVertCount == 0)
		{
			return;
		}

        List<UIVertex> vertices = new List<UIVertex>();
        // The triangle stream is used only to find the Y bounds. Colors are written to the
        // helper's indexed vertices.
        helper.GetUIVertexStream(vertices);

        float topY = vertices[0].position.y;
        float bottomY = vertices[0].position.y;

        for (int i = 1; i < vertices.Count; i++) {
            float y = vertices[i].position.y;
            if (y > topY) {
                topY = y;
            } else if (y < bottomY) {
                bottomY = y;
            }
        }

        float height = topY - bottomY;
        
        UIVertex vertex = new UIVertex();

        for (int i = 0; i < helper.currentVertCount; i++)
        {
            helper.PopulateUIVertex(ref vertex ,i);
            // For example, with a bottom of -10 and a top of 10, a vertex at y 0 gets the midpoint
            // colour.
            vertex.color = Color32.Lerp(bottomColor , topColor , (vertex.position.y - bottomY) / height);
            helper.SetUIVertex(vertex , i);
        }
	}
}
