/*
 * Builds a flat 0.08 by 0.08 quad centred on the object's origin in Awake, maps the full texture
 * onto it and adds a MeshFilter and a MeshRenderer to draw it; the write-only material property
 * swaps the renderer's material.
 */
using UnityEngine;

public class XperiaSpriteButton : MonoBehaviour
{
    Vector3[] vertices;
    Vector2[] uv;
    int[] triangles;
	
	public Material material
	{
		set
		{
			gameObject.renderer.material = value;
		}
	}

    void Awake()
    {
        vertices = new Vector3[4];
        uv = new Vector2[4];
        triangles = new int[6];
		
		float width = .08f;
		float height = .08f;
		
		// La mitad
		float xPosStart = -width / 2;
		float yPosStart = -height / 2;
		float xPosEnd = width / 2;
		float yPosEnd = height / 2;
		
				// Vertices
        vertices[0] = new Vector3(xPosStart, yPosEnd, 0);
        vertices[1] = new Vector3(xPosStart, yPosStart, 0);
        vertices[2] = new Vector3(xPosEnd, yPosStart, 0);
        vertices[3] = new Vector3(xPosEnd, yPosEnd, 0);
		
		
        // UVs
        uv[0] = new Vector2(0, 1);
        uv[1] = new Vector2(0, 0);
        // A Vector3 here converts implicitly to Vector2, dropping z.
        uv[2] = new Vector3(1, 0);
        uv[3] = new Vector3(1, 1);

        // Triangles
        triangles[0] = 0;
        // Vertices run top-left, bottom-left, bottom-right, top-right, so triangles 0-1-2 and
        // 0-2-3 split the quad along the top-left to bottom-right diagonal.
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 0;
        triangles[4] = 2;
        triangles[5] = 3;

        // Pass mesh into gameObject
        MeshFilter meshFilter = gameObject.AddComponent("MeshFilter") as MeshFilter;
        meshFilter.mesh = new Mesh();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.uv = uv;
        meshFilter.mesh.triangles = triangles;

        MeshRenderer meshRenderer = gameObject.AddComponent("MeshRenderer") as MeshRenderer;
        meshRenderer.material.color = UnityEngine.Color.white;
    }
}
