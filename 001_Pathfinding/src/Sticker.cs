using UnityEngine;

/// <summary>
/// Sticker maps texture along the mesh.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class Sticker : MonoBehaviour
{
    /// <summary>
    /// Layers to which raycast will extend. Includes ground layer in all cases.
    /// </summary>
    public LayerMask targetLayers = 1;

    /// <summary>
    /// Ray cast checking distance.
    /// </summary>
    public float distance = 100.0f;

    /// <summary>
    /// Distance by which generate pixels.
    /// </summary>
    public float floatDistance = 0.05f;

    /// <summary>
    /// X size of mesh.
    /// </summary>
    public float sizeX = 1.0f;

    /// <summary>
    /// Z size of mesh.
    /// </summary>
    public float sizeZ = 1.0f;

    /// <summary>
    /// X resolution of mesh.
    /// </summary>
    public int resX = 2;

    /// <summary>
    /// Z resolution of mesh.
    /// </summary>
    public int resZ = 2;

    private DecalMesh decalMesh;

    /// <summary>
    /// Specified generated mesh origin.
    /// </summary>
    private Vector3 generatedMeshOrigin;

    /// <summary>
    /// Gets the transform.
    /// </summary>
    /// <value>The transform.</value>
    private Transform Transform { get; set; }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        Transform = transform;
    }

    /// <summary>
    /// Start is called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // The origin is captured in Start so the first Update does not rebuild the mesh again.
        generatedMeshOrigin = Transform.position;

        DecalMesh.DecalMeshGenerationData data;
        data.floatDistance = floatDistance;
        data.rayDistance = distance;
        data.resX = resX;
        data.resZ = resZ;
        data.sizeX = sizeX;
        data.sizeZ = sizeZ;
        // These values are copied once, so changes made in the inspector later do not reach the
        // mesh.
        data.targetLayers = targetLayers;

        decalMesh = new DecalMesh(data);
        decalMesh.RebuildMesh(generatedMeshOrigin);
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        // The mesh is rebuilt around the new position, which then becomes the stored origin.
        if (generatedMeshOrigin != Transform.position)
        {
            decalMesh.RebuildMesh(Transform.position);
            generatedMeshOrigin = Transform.position;
        }

        // The renderer is looked up every frame and not cached.
        var r = gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        // The mesh is drawn each frame at the stored origin, with the rotation and layer this
        // object has now.
        decalMesh.DrawMesh(r, generatedMeshOrigin, Transform.rotation, gameObject.layer);
    }

    /// <summary>
    /// This function is called when the MonoBehaviour will be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (decalMesh != null)
        {
            decalMesh.Dispose();
        }

        // Clears the reference so that a second destroy callback does not dispose the mesh twice.
        decalMesh = null;
    }
}
