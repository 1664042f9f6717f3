/*
 * Drives the same border projector setup as the command range component, but for one circle of
 * fixed `range` around this object's own position, refreshed every frame. The projector comes from
 * the inspector, or from this object in Start if none was assigned. Each frame the projector is
 * centred and sized over the circle's bounds, and every `_Center{n}` slot the material exposes
 * gets the same circle. For range 5, segmentLength 3 and speed 3, each slot gets a segment angle
 * of 2π/10 ≈ 0.628 rad and an angular speed of 3/5 = 0.6 rad/s.
 */
using UnityEngine;

public class DummyCommandRangeComponent : MonoBehaviour {
    public Projector castingProjector;
    public string centerAndRadiusBasePropertyName = "_Center";
    public string segmentAngleBasePropertyName = "_SegmentAngleRad";
    public string angularSpeedBasePropertyName = "_AngularSpeed";

    public float segmentLength = 3.0f;
    public float speedOfBorderMovement = 3.0f;

    public float range = 5.0f;

    private Transform Transform { get; set; }

    #region MonoBehaviour implementation

    private void Awake() {
        Transform = transform;
    }

    private void Start() {
        if(castingProjector == null) {
            castingProjector = GetComponent<Projector>();
        }
    }

    private void Update() {
        Vector3[] positions = new Vector3[]{
            transform.position
        };
        float[] ranges = new float[]{
            range
        };

        if(positions.Length == 0) {
            castingProjector.enabled = false;
            return;
        }

        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        for(int index = 0; index < positions.Length; index++) {
            Vector3 ranges3 = new Vector3(ranges[index], ranges[index], ranges[index]);
            max = Vector3.Max(max, positions[index] + ranges3);
            min = Vector3.Min(min, positions[index] - ranges3);
        }

        Vector3 center = (max + min) * 0.5f;
        // The bounds fix x and z, while the projector stays at its current height.
        center.y = Transform.position.y;

        transform.position = center;
        // The projector covers half the wider horizontal side, which is `range` for a single
        // circle.
        castingProjector.orthographicSize = Mathf.Max((max.x - min.x) * 0.5f, (max.z - min.z) * 0.5f);

        castingProjector.enabled = true;

        string currentProperty = null;
        int iteration = 0;
        while(castingProjector.material.HasProperty(currentProperty = centerAndRadiusBasePropertyName + iteration)) {
            // With a single position every index is 0, so every material slot gets this object's
            // circle.
            int index = iteration % positions.Length;

            Vector3 position = positions[index];
            float rang = ranges[index];
            castingProjector.material.SetVector(currentProperty, new Vector4(position.x, position.y, position.z, rang));

            float segmentArcLength = 2.0f * Mathf.PI * rang;
            int segmentCount = (int)(segmentArcLength / segmentLength);
            float segmentAngle = 2.0f * Mathf.PI * rang / segmentCount / rang; 
            castingProjector.material.SetFloat(segmentAngleBasePropertyName + iteration, segmentAngle);

            float time = segmentArcLength / speedOfBorderMovement;
            float angularSpeed = 2.0f * Mathf.PI / time; 
            castingProjector.material.SetFloat(angularSpeedBasePropertyName + iteration, angularSpeed);

            iteration++;
        }
    }

    #endregion
}
