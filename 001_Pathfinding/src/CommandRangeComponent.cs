/*
 * Draws animated circular borders around every command structure's range with one projector, and
 * shows it only while the command border state is on. Awake subscribes to the command border
 * message and deactivates the object, so Update runs only after a message switches it on. Each
 * refresh sizes and centres the projector over the combined extent of all ranges. It then writes
 * one centre, radius, segment angle and angular speed per shader slot.
 */
using UnityEngine;

[RequireComponent(typeof(Projector))]
public class CommandRangeComponent : MonoBehaviour {
    public string centerAndRadiusBasePropertyName = "_Center";
    public string segmentAngleBasePropertyName = "_SegmentAngleRad";
    public string angularSpeedBasePropertyName = "_AngularSpeed";

    public float segmentLength = 3.0f;
    public float speedOfBorderMovement = 3.0f;

    private Transform Transform { get; set; }

    #region MonoBehaviour implementation

    private void Awake() {
        Messenger.AddListener<SetStateMessage<bool>>(MessangerMessage.CommandBorderSetState, CommandBorderSetState);
        gameObject.SetActive(false);
        Transform = transform;
    }

    private void CommandBorderSetState(SetStateMessage<bool> message) {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // skips the work when the message arrives after destruction.
        if(this != null && gameObject != null) {
            gameObject.SetActive(message.State);
            UpdateState();
        }
    }

    private void Update() {
        UpdateState();
    }

    private void UpdateState() {
        var commands = GameRoot.Instance.StructuresCollection.GetCommands();
        Vector3[] positions = commands.Convert<ICommand, Vector3>(x => x.Transform.position);
        float[] ranges = commands.Convert<ICommand, float>(x => x.GetCommandRange());

        Projector projector = GetComponent<Projector>();

        // With no commands there is nothing to outline, so the projector is switched off and the
        // material is left as it was.
        if(positions.Length == 0) {
            projector.enabled = false;
            return;
        }

        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        // Grows an axis-aligned box over each command's position plus or minus its range. For
        // example, ranges of 5 at (0,0,0) and (10,0,0) give x from -5 to 15 and z from -5 to 5.
        for(int index = 0; index < positions.Length; index++) {
            Vector3 ranges3 = new Vector3(ranges[index], ranges[index], ranges[index]);
            max = Vector3.Max(max, positions[index] + ranges3);
            min = Vector3.Min(min, positions[index] - ranges3);
        }

        Vector3 center = (max + min) * 0.5f;
        // Only x and z follow the box; the projector keeps its own height.
        center.y = Transform.position.y;

        transform.position = center;
        // Half the wider horizontal extent, so the whole box is covered. The example above gives a
        // centre of (5, y, 0) and a size of max(10, 5) = 10.
        projector.orthographicSize = Mathf.Max((max.x - min.x) * 0.5f, (max.z - min.z) * 0.5f);

        projector.enabled = true;

        string currentProperty = null;
        int iteration = 0;
        // Fills _Center0, _Center1, and so on until the material lacks the next name. Extra slots
        // wrap around the commands: with 2 commands, slot 2 reuses command 0.
        while(projector.material.HasProperty(currentProperty = centerAndRadiusBasePropertyName + iteration)) {
            int index = iteration % positions.Length;

            Vector3 position = positions[index];
            float range = commands[index].GetCommandRange();
            projector.material.SetVector(currentProperty, new Vector4(position.x, position.y, position.z, range));

            float segmentArcLength = 2.0f * Mathf.PI * range;
            int segmentCount = (int)(segmentArcLength / segmentLength);
            // This reduces to 2π / segmentCount. With range 5 and segmentLength 3 the arc is
            // 31.42, which gives 10 segments of 0.628 rad.
            float segmentAngle = 2.0f * Mathf.PI * range / segmentCount / range; 
            projector.material.SetFloat(segmentAngleBasePropertyName + iteration, segmentAngle);

            float time = segmentArcLength / speedOfBorderMovement;
            // This equals speedOfBorderMovement / range, so the dashes move at a fixed linear
            // speed on any radius. Speed 3 on range 5 gives 0.6 rad/s.
            float angularSpeed = 2.0f * Mathf.PI / time; 
            projector.material.SetFloat(angularSpeedBasePropertyName + iteration, angularSpeed);

            iteration++;
        }
    }

    #endregion
}
