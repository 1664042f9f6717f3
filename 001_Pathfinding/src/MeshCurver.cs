/*
 * On Start, reads the attached MeshFilter's shared mesh and sorts its triangles into an n-by-n
 * grid laid over the mesh bounds in the X-Z plane, then logs how many indices landed in cell
 * [0,0]. Split works on a copy of the triangle index list. For each grid cell it walks the
 * remaining triangles from last to first and moves every triangle with all three vertices inside
 * the cell's rectangle into that cell's list. A triangle that spans more than one cell is left in
 * no list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCurver : MonoBehaviour {
	
	/// <summary>
	/// Cells per axis; Split builds gridResolution squared lists, for example 4 lists when it is 2.
	/// </summary>
	public int gridResolution = 2;

	// Use this for initialization
	void Start () {
        MeshFilter _mesh = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
        // Each cell's list holds vertex indices in groups of three, one group per triangle.
        List<int>[,] tris = Split(_mesh.sharedMesh, gridResolution);
        // The count is three times the number of triangles assigned to the cell in the lowest-x,
        // lowest-z corner.
        Debug.Log(tris[0, 0].Count);
    }

    List<int>[,] Split(Mesh m, int n)
    {
        //Строгости в том, какой размерности массив и в каких пропорциях нарезать куб нет, это всё (опять) работа левой пяты
        List<int>[,] tris = new List<int>[n, n];
        for (int i = 0; i < n; i++)
            for (int j = 0; j < n; j++)
                tris[i, j] = new List<int>(m.triangles.Length / (n * n));

        // Copied so that the RemoveAt calls below shrink this list and leave the mesh untouched.
        List<int> mesh_old = new List<int>(m.triangles);
        List<Vector3> vert = new List<Vector3>(m.vertices);
        Vector3 min = m.bounds.min;
        // The cell size is the bounds size divided by n; for example, a size of 10 with n = 2
        // gives cells 5 wide, starting at min.x.
        float innerRectXWifth = m.bounds.size.x / n;
        float innerRectYHeight = m.bounds.size.z / n;

        for (int i = 0; i < n; i++)
        {
            // Row i spans z from min.z + i*h to min.z + (i+1)*h, where h is innerRectYHeight.
            float rectTop = (i + 1) * innerRectYHeight + min.z;
            float rectBottom = i * innerRectYHeight + min.z;
            for (int j = 0; j < n; j++)
            {
                float rectRight = (j + 1) * innerRectXWifth + min.x;
                float rectLeft = j * innerRectXWifth + min.x;
                // The loop counts down so that removing triangle k does not shift the positions of
                // triangles still to be checked.
                for (
                    int k = mesh_old.Count / 3 - 1; k >= 0; k--)
                {
                    Vector3 ver_1l = vert[mesh_old[k * 3]];
                    Vector3 ver_2l = vert[mesh_old[k * 3 + 1]];
                    Vector3 ver_3l = vert[mesh_old[k * 3 + 2]];
                    bool ver_1x = false;
                    bool ver_2x = false;
                    bool ver_3x = false;
                    bool ver_1z = false;
                    bool ver_2z = false;
                    bool ver_3z = false;

                    // The bounds are inclusive, so a vertex on a shared edge passes for both
                    // neighbouring cells. Such a triangle goes to whichever cell is tested first
                    // and is then removed, so it is never added twice.
                    if (ver_1l.x >= rectLeft & ver_1l.x <= rectRight)
                        ver_1x = true;
                    if (ver_1l.z >= rectBottom & ver_1l.z <= rectTop)
                        ver_1z = true;

                    if (ver_2l.x >= rectLeft & ver_2l.x <= rectRight)
                        ver_2x = true;
                    if (ver_2l.z >= rectBottom & ver_2l.z <= rectTop)
                        ver_2z = true;

                    if (ver_3l.x >= rectLeft & ver_3l.x <= rectRight)
                        ver_3x = true;
                    if (ver_3l.z >= rectBottom & ver_3l.z <= rectTop)
                        ver_3z = true;

                    if (ver_1x & ver_2x & ver_3x & ver_1z & ver_2z & ver_3z)
                    {
                        // Stored at [j, i], so the first index is the x column and the second is
                        // the z row.
                        tris[j, i].Add(mesh_old[k * 3]);
                        tris[j, i].Add(mesh_old[k * 3 + 1]);
                        tris[j, i].Add(mesh_old[k * 3 + 2]);
                        // Removing the highest position first keeps the two lower positions valid.
                        mesh_old.RemoveAt(k * 3 + 2);
                        mesh_old.RemoveAt(k * 3 + 1);
                        mesh_old.RemoveAt(k * 3);
                    }

                }
            }
        }
        return tris;
    }
}
