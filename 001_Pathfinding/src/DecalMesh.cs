/*
 * Builds a grid mesh that drapes over colliders below a point and draws it with a renderer's
 * material. A grid of vertices centred on the position is raycast straight down against the target
 * layers. Vertices that hit sit floatDistance above the surface they hit, and vertices that miss
 * take the average height of the hits. DrawMesh builds the mesh on first use only. Later calls
 * reuse it at whatever position is passed until RebuildMesh runs, and GetMeshGenerationPosition
 * tells the caller where it was last built.
 */
using System;
using UnityEngine;

public class DecalMesh : IDisposable
{
    public struct DecalMeshGenerationData
    {
        public LayerMask targetLayers;
        public float rayDistance;
        public float floatDistance;
        public float sizeX;
        public float sizeZ;
        public Int32 resX;
        public Int32 resZ;
    }


    public DecalMeshGenerationData meshData;
    
    private Mesh mesh;
    private Vector3 meshGenerationPosition;

    public DecalMesh(DecalMeshGenerationData meshData)
    {
        this.meshData = meshData;
    }
    
    public void DrawMesh(MeshRenderer renderer, Vector3 position, Quaternion rotation, int drawLayer)
    {
        if (mesh == null)
        {
            RebuildMesh(position);
        }
        Graphics.DrawMesh(mesh, position, rotation, renderer.sharedMaterial, drawLayer);
    }

    public void RebuildMesh(Vector3 position)
    {
        mesh = GenerateMesh(
            mesh,
            position, 
            meshData.sizeX, 
            meshData.sizeZ,
            meshData.resX, 
            meshData.resZ,
            meshData.rayDistance, 
            meshData.targetLayers
        );
        meshGenerationPosition = position;
    }
    public Vector3 GetMeshGenerationPosition()
    {
        return meshGenerationPosition;
    }

    public Mesh GetMesh()
    {
        return mesh;
    }

    private Mesh GenerateMesh(Mesh useThisMesh, Vector3 origin, float sizeX, float sizeZ, Int32 resX, Int32 resZ, float distance, int targetLayers)
    {
        // A resX by resZ grid has (resX+1)*(resZ+1) vertices and two triangles per cell, so resX 2
        // and resZ 1 give 6 vertices and 12 indices. Vertex (x, z) is stored at z*(resX+1)+x.
        int[] triangles = new int[resX * resZ * 2 * 3];
        Vector3[] verticles = new Vector3[(resX + 1) * (resZ + 1)];
        Vector3[] normals = new Vector3[verticles.Length];
        Vector2[] uvs = new Vector2[verticles.Length];
        bool[] hitTargetObject = new bool[verticles.Length];

        int noCollisionVertsCounter = 0;
        Vector3 verticlesCollisionHeightSum = Vector3.zero;
        //generate verticles
        for (int z = 0; z < resZ + 1; z++)
        {
            for (int x = 0; x < resX + 1; x++)
            {
                Vector3 verticle = new Vector3((sizeX * x / resX) - (sizeX * 0.5f), 0, (sizeZ * z / resZ) - (sizeZ * 0.5f));
                Ray ray = new Ray(origin + verticle, Vector3.down);
                RaycastHit rayHit;
                hitTargetObject[z * (resX + 1) + x] = Physics.Raycast(ray, out rayHit, distance, targetLayers);
                if (hitTargetObject[z * (resX + 1) + x])
                {
                    // Heights are local to origin: a hit 1.0 below it with floatDistance 0.05
                    // gives y = -0.95.
                    verticle.y = -rayHit.distance;
                    verticle.y += meshData.floatDistance;
                    verticlesCollisionHeightSum += verticle;
                }
                else
                {
                    noCollisionVertsCounter++;
                }
                verticles[z * (resX + 1) + x] = verticle;

                // These up normals are replaced by RecalculateNormals once the final heights are
                // set.
                normals[z * (resX + 1) + x] = Vector2.up;
                uvs[z * (resX + 1) + x] = new Vector2((float)x / resX, (float)z / resZ);
            }
        }

        //create triangles
        int tri = 0;
        // Each cell yields triangles 0-2-1 and 1-2-3 of the diagram. Both run clockwise seen from
        // above, so Unity renders their upward face.
        for (int z = 0; z < resZ; z++)
        {
            for (int x = 0; x < resX; x++)
            {
                // 2-3
                // |/|
                // 0-1
                triangles[tri++] = (z * (resX + 1)) + x;
                triangles[tri++] = ((z + 1) * (resX + 1)) + x;
                triangles[tri++] = (z * (resX + 1)) + x + 1;
                triangles[tri++] = (z * (resX + 1)) + x + 1;
                triangles[tri++] = ((z + 1) * (resX + 1)) + x;
                triangles[tri++] = ((z + 1) * (resX + 1)) + x + 1;
            }
        }
        // Averaging runs only when some but not all rays hit. Hits at -0.9 and -1.1 put every
        // missed vertex at -1.0.
        if (noCollisionVertsCounter > 0 && noCollisionVertsCounter != verticles.Length)
        {
            float heightSum = verticlesCollisionHeightSum.y;
            float averageNormalsCollision = heightSum/(verticles.Length - noCollisionVertsCounter);
            //loop through verts and give them the average height value
            for (int i = 0; i < resZ + 1; i++)
            {
                for (int j = 0; j < resX + 1; j++)
                {
                    if (!hitTargetObject[i*(resX + 1) + j])
                    {
                        var vert = verticles[i*(resX + 1) + j];
                        vert.y = averageNormalsCollision;
                        verticles[i*(resX + 1) + j] = vert;
                    }
                }
            }
        }
        var newMesh = useThisMesh != null ? useThisMesh : new Mesh();
        // Clear removes any old data from a reused mesh. If no ray hit, the mesh is returned
        // empty.
        newMesh.Clear();
        if (noCollisionVertsCounter != verticles.Length)
        {
            newMesh.vertices = verticles;
            newMesh.normals = normals;
            newMesh.uv = uvs;
            newMesh.triangles = triangles;

            newMesh.RecalculateNormals();
            MeshUtils.CalculateTangents(newMesh);
        }

        return newMesh;
    }

    public void Dispose()
    {
        if (mesh != null)
        {
            GameObject.Destroy(mesh);   
        }
    }
}
