/*
 * Provides two static mesh helpers. One drops each triangle's centroid onto a square grid in the
 * x/z plane and packs the occupied cells into a boolean mask, also reporting where the origin's
 * cell sits in that mask. The other computes per-vertex tangents from positions, UVs and normals
 * and writes them back to the mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshUtils
{
    public MeshUtils()
    {
    }

    /// <summary>
    /// Cells are centered on multiples of cellSize because 0.5 is added before flooring. With
    /// cellSize 1, x 1.4 maps to cell 1, x 1.6 to cell 2 and x -0.6 to cell -1. Vertex coordinates
    /// are used as stored, with no transform applied.
    /// </summary>
    public static bool[,] CalculateGridMaskFromMesh( Mesh mesh, float cellSize, out Cell pivotOnMask )
    {
        Vector3 worldPos = Vector3.zero;
        float x = worldPos.x / cellSize + 0.5f;
        float y = worldPos.z / cellSize + 0.5f;

        int leftPivotCellIndexX = Mathf.FloorToInt( x );
        int upPivotCellIndexY = Mathf.FloorToInt( y );

        // The bounds start at the origin's cell, so the mask always spans that cell even when no
        // triangle lands in it.
        int leftMaskCellIndexX = leftPivotCellIndexX;
        int rightMaskCellIndexX = leftPivotCellIndexX;
        int upMaskCellIndexY = upPivotCellIndexY;
        int downMaskCellIndexY = upPivotCellIndexY;

        int pivotCellIndexX = leftPivotCellIndexX, pivotCellIndexY = upPivotCellIndexY;

        List< CellIndex > tmpMask = new List< CellIndex >();

        // These arrays are cached once because Mesh.vertices and Mesh.triangles return new arrays
        // on each access.
        Vector3[] meshVertices = mesh.vertices;
        int[] meshTriangles = mesh.triangles;
        int trianglesCount = meshTriangles.Length / 3;

        for ( int i = 0; i < trianglesCount; i++ ) {
            Vector3 vertexA = meshVertices[ meshTriangles[ i * 3 + 0 ] ];
            Vector3 vertexB = meshVertices[ meshTriangles[ i * 3 + 1 ] ];
            Vector3 vertexC = meshVertices[ meshTriangles[ i * 3 + 2 ] ];

            worldPos = ( vertexA + vertexB + vertexC ) / 3;

            x = worldPos.x / cellSize + 0.5f;
            y = worldPos.z / cellSize + 0.5f;

            int curCellIndexX = Mathf.FloorToInt( x );
            int curCellIndexY = Mathf.FloorToInt( y );

            leftMaskCellIndexX = Mathf.Min( leftMaskCellIndexX, curCellIndexX );
            rightMaskCellIndexX = Mathf.Max( rightMaskCellIndexX, curCellIndexX );
            upMaskCellIndexY = Mathf.Min( upMaskCellIndexY, curCellIndexY );
            downMaskCellIndexY = Mathf.Max( downMaskCellIndexY, curCellIndexY );

            tmpMask.Add( new CellIndex{ x = curCellIndexX, z = curCellIndexY } );
        }

        // Example: occupied x cells from -1 to 2 give a mask width of 4 and a pivot x of 0 - (-1)
        // = 1. The pivot is assigned before the empty check, so it is (0, 0) when null is
        // returned.
        pivotOnMask.x = pivotCellIndexX - leftMaskCellIndexX;
        pivotOnMask.z = pivotCellIndexY - upMaskCellIndexY;

        if ( tmpMask.Count == 0 ) {
            return null;
        }

        bool[,] mask = new bool[ rightMaskCellIndexX - leftMaskCellIndexX + 1, downMaskCellIndexY - upMaskCellIndexY + 1 ];

        for ( int i = 0; i < tmpMask.Count; i++ ) {
            CellIndex index = tmpMask[ i ];
            // Several triangles can share a cell, and they set the same entry to true again.
            mask[ index.x - leftMaskCellIndexX, index.z - upMaskCellIndexY ] = true;
        }

        return mask;
    }

	public static void CalculateTangents(Mesh mesh)
    {
        int[] triangles = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Vector3[] normals = mesh.normals;

        // This is the index count, not the triangle count, which is why the loop below steps by 3.
        int triangleCount = triangles.Length;
        int vertexCount = vertices.Length;

        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];

        Vector4[] tangents = new Vector4[vertexCount];


        // For each triangle, the UV deltas and edge vectors are solved for the directions in which
        // u and v increase. Those directions are added to all three vertices, so a shared vertex
        // gets the sum over its triangles. The mesh needs a uv and a normal entry for every
        // vertex.
        for (long a = 0; a < triangleCount; a += 3) {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            float r = 1.0f / (s1 * t2 - s2 * t1);

            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;

            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }

        for (long a = 0; a < vertexCount; ++a) {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];

            // Gram-Schmidt orthogonalize
            Vector3.OrthoNormalize(ref n, ref t);
            // OrthoNormalize has normalized n and made t a unit vector perpendicular to it, and t
            // becomes the tangent's xyz. The w set below is -1 when cross(n, t) points against the
            // summed v direction.
            tangents[a].x = t.x;
            tangents[a].y = t.y;
            tangents[a].z = t.z;

            // Calculate handedness
            tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
        }

        mesh.tangents = tangents;
    }

	/// <summary>
	/// Holds the integer grid coordinates of one centroid, collected before the mask size is known.
	/// </summary>
	struct CellIndex
	{
		public int x, z;
	}
}
