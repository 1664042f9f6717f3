// Stand-in for Unity's Physics, Rigidbody, joints and collision reports (Unity is not part of this program),
// plain: bodies integrate velocity and forces at the fixed step, are pushed out of the colliders they sink
// into, and trigger and collision messages are raised from overlapping shapes when one side has a body.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        private const float ContactSkin = 0.02f;
        private const float Friction = 0.6f;

        private static readonly HashSet<Pair> triggerPairs = new HashSet<Pair>();
        private static readonly HashSet<Pair> collisionPairs = new HashSet<Pair>();
        private static readonly HashSet<int> ignoredLayerPairs = new HashSet<int>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        private struct Pair : IEquatable<Pair>
        {
            public Collider a;
            public Collider b;

            public bool Equals(Pair other)
            {
                return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b);
            }

            public override int GetHashCode()
            {
                return a.GetInstanceID() * 397 ^ b.GetInstanceID();
            }
        }

        /// <summary>
        /// The project's layer collision matrix: colliders on the two layers neither touch nor trigger.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayerPairs.Add(LayerPair(layer1, layer2));
            }
            else
            {
                ignoredLayerPairs.Remove(LayerPair(layer1, layer2));
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignoredLayerPairs.Contains(LayerPair(layer1, layer2));
        }

        private static int LayerPair(int layer1, int layer2)
        {
            return Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
        }

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Engine.LiveObjects().OfType<Collider>().Where(c => c.Live && ((1 << c.gameObject.layer) & layerMask) != 0);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = SphereCastAll(ray, radius, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in Colliders(layerMask))
            {
                RaycastHit hit;
                if (collider.Intersect(ray, radius, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();
        }

        /// <summary>
        /// How far the first collider sinks into the second: the direction to push the first out of the
        /// second (from the second towards the first) and the depth; false when they don't touch.
        /// </summary>
        private static bool Contact(Collider first, Collider second, float skin, out Vector3 normal, out float depth, out Vector3 point)
        {
            Vector3 a, b;
            float r;
            normal = Vector3.up;
            depth = 0f;
            point = Vector3.zero;
            if (!first.bounds.Intersects(Grow(second.bounds, skin)))
            {
                return false;
            }
            bool round = first.Segment(out a, out b, out r);
            if (!round)
            {
                if (!second.Segment(out a, out b, out r))
                {
                    return BoxContact(first.bounds, second.bounds, skin, out normal, out depth, out point);
                }
                bool touching = Contact(second, first, skin, out normal, out depth, out point);
                normal = -normal;
                return touching;
            }
            var p = Collider.ClosestOnSegment(a, b, second.bounds.center);
            var q = second.ClosestPoint(p);
            p = Collider.ClosestOnSegment(a, b, q);
            q = second.ClosestPoint(p);
            var offset = p - q;
            float distance = offset.magnitude;
            if (distance > r + skin)
            {
                return false;
            }
            if (distance <= 1e-6f && !second.Segment(out _, out _, out _))
            {
                // The centre has sunk into a box: out through its nearest face.
                BoxContact(new Bounds(p, Vector3.zero), second.bounds, 0f, out normal, out depth, out point);
                depth += r;
                return true;
            }
            normal = distance > 1e-6f ? offset / distance : (p - second.bounds.center).normalized;
            if (normal == Vector3.zero)
            {
                normal = Vector3.up;
            }
            depth = distance > 1e-6f ? r - distance : r;
            point = q;
            return true;
        }

        private static bool BoxContact(Bounds first, Bounds second, float skin, out Vector3 normal, out float depth, out Vector3 point)
        {
            normal = Vector3.up;
            depth = float.PositiveInfinity;
            point = first.center;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = second.max[axis] - first.min[axis];
                float down = first.max[axis] - second.min[axis];
                if (up < -skin || down < -skin)
                {
                    return false;
                }
                if (Mathf.Min(up, down) < depth)
                {
                    depth = Mathf.Min(up, down);
                    normal = Vector3.zero;
                    normal[axis] = up < down ? 1f : -1f;
                }
            }
            point = second.ClosestPoint(first.center);
            return true;
        }

        private static Bounds Grow(Bounds bounds, float amount)
        {
            bounds.Expand(amount * 2f);
            return bounds;
        }

        /// <summary>
        /// One fixed step: bodies move, are pushed out of what they sink into, joints hold, and the trigger
        /// and collision messages are sent.
        /// </summary>
        internal static void Simulate(float dt)
        {
            var bodies = Engine.LiveObjects().OfType<Rigidbody>().Where(r => r.gameObject.activeInHierarchy).ToList();
            foreach (var body in bodies)
            {
                body.Integrate(dt);
            }
            foreach (var joint in Engine.LiveObjects().OfType<Joint>().Where(j => j.gameObject.activeInHierarchy).ToList())
            {
                joint.Hold();
            }

            var colliders = Engine.LiveObjects().OfType<Collider>().Where(c => c.Live).ToList();
            var contacts = new Dictionary<Pair, ContactPoint>();
            var grounds = new Dictionary<Rigidbody, Vector3>();
            var triggers = new HashSet<Pair>();
            foreach (var first in colliders)
            {
                var firstBody = first.attachedRigidbody;
                if (firstBody == null)
                {
                    continue;
                }
                foreach (var second in colliders)
                {
                    var secondBody = second.attachedRigidbody;
                    if (first == second || firstBody == secondBody || GetIgnoreLayerCollision(first.gameObject.layer, second.gameObject.layer))
                    {
                        continue;
                    }
                    // A pair of two bodies is handled once, from the first collider in the list.
                    if (secondBody != null && colliders.IndexOf(second) < colliders.IndexOf(first))
                    {
                        continue;
                    }
                    Vector3 normal, point;
                    float depth;
                    if (first.isTrigger || second.isTrigger)
                    {
                        if (Contact(first, second, 0f, out normal, out depth, out point))
                        {
                            triggers.Add(new Pair { a = first, b = second });
                        }
                        continue;
                    }
                    if (firstBody.isKinematic && (secondBody == null || secondBody.isKinematic))
                    {
                        continue;
                    }
                    if (!Contact(first, second, ContactSkin, out normal, out depth, out point))
                    {
                        continue;
                    }
                    if (!firstBody.isKinematic && depth > 0f)
                    {
                        firstBody.PushOut(normal, depth);
                    }
                    if (!firstBody.isKinematic && !(first is SphereCollider))
                    {
                        grounds[firstBody] = normal;
                    }
                    else if (secondBody != null && !secondBody.isKinematic && depth > 0f)
                    {
                        secondBody.PushOut(-normal, depth);
                    }
                    contacts[new Pair { a = first, b = second }] = new ContactPoint { point = point, normal = normal };
                }
            }

            foreach (var ground in grounds)
            {
                ground.Key.Rub(ground.Value, Friction * Mathf.Max(0f, -Vector3.Dot(gravity, ground.Value)) * dt);
            }

            foreach (var pair in triggers)
            {
                string message = triggerPairs.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                SendBoth(pair, message, pair.b, pair.a);
            }
            foreach (var pair in triggerPairs.Where(p => !triggers.Contains(p)).ToList())
            {
                if (!pair.a.destroyed && !pair.b.destroyed)
                {
                    SendBoth(pair, "OnTriggerExit", pair.b, pair.a);
                }
            }
            triggerPairs.Clear();
            triggerPairs.UnionWith(triggers);

            foreach (var entry in contacts)
            {
                string message = collisionPairs.Contains(entry.Key) ? "OnCollisionStay" : "OnCollisionEnter";
                var contact = entry.Value;
                var reversed = new ContactPoint { point = contact.point, normal = -contact.normal };
                SendBoth(entry.Key, message, new Collision(entry.Key.b, entry.Key.a, contact), new Collision(entry.Key.a, entry.Key.b, reversed));
            }
            foreach (var pair in collisionPairs.Where(p => !contacts.ContainsKey(p)).ToList())
            {
                if (!pair.a.destroyed && !pair.b.destroyed)
                {
                    var none = new ContactPoint();
                    SendBoth(pair, "OnCollisionExit", new Collision(pair.b, pair.a, none), new Collision(pair.a, pair.b, none));
                }
            }
            collisionPairs.Clear();
            collisionPairs.UnionWith(contacts.Keys);
        }

        /// <summary>
        /// Sends the message to each side's object and to its body's object when that is another one.
        /// </summary>
        private static void SendBoth(Pair pair, string message, object toFirst, object toSecond)
        {
            Send(pair.a, message, toFirst);
            Send(pair.b, message, toSecond);
        }

        private static void Send(Collider collider, string message, object argument)
        {
            if (collider.destroyed)
            {
                return;
            }
            Engine.Message(collider.gameObject, message, argument);
            var body = collider.attachedRigidbody;
            if (body != null && body.gameObject != collider.gameObject)
            {
                Engine.Message(body.gameObject, message, argument);
            }
        }

        internal static void Reset()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            triggerPairs.Clear();
            collisionPairs.Clear();
            ignoredLayerPairs.Clear();
        }
    }

    public class Rigidbody : Component
    {
        private Vector3 acceleration;

        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Stored only, since nothing in this stub reads it. Every body uses the same discrete
        /// step, with none of the continuous detection that Unity applies for Continuous.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    acceleration += force / mass;
                    break;
                case ForceMode.Acceleration:
                    acceleration += force;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForceAtPosition(force, position, ForceMode.Force);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            // The lever arm runs from the transform's position. Unity measures it from the body's
            // centre of mass, which need not be at the transform's position.
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            // Force and Impulse torques are divided by mass here. Unity divides torque by the
            // body's inertia tensor, so spin rates follow mass alone in this stub rather than
            // shape and size.
            angularVelocity += mode == ForceMode.Force || mode == ForceMode.Impulse ? torque / mass * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1f) : torque * (mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        /// <summary>
        /// Adds a force away from the explosion that falls off to nothing at the radius (no falloff for
        /// radius 0); the upwards modifier moves the explosion down to lift the body.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var from = explosionPosition - Vector3.up * upwardsModifier;
            var offset = transform.position - from;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && (transform.position - explosionPosition).magnitude > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - Mathf.Clamp01(distance / explosionRadius) : 1f;
            AddForce((distance > 1e-6f ? offset / distance : Vector3.up) * explosionForce * falloff, mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
        }

        /// <summary>
        /// Empty in this stub, because bodies here never sleep: every active non-kinematic body
        /// integrates each step. In Unity this call wakes a sleeping body.
        /// </summary>
        public void WakeUp()
        {
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                acceleration = Vector3.zero;
                return;
            }
            var v = velocity + ((useGravity ? Physics.gravity : Vector3.zero) + acceleration) * dt;
            acceleration = Vector3.zero;
            v = Freeze(v, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            velocity = v;
            transform.position += v * dt;
            var w = Freeze(angularVelocity, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            // Unity's default angular drag (0.05) and maximum angular velocity (7).
            w = Vector3.ClampMagnitude(w * (1f / (1f + 0.05f * dt)), 7f);
            angularVelocity = w;
            if (w.sqrMagnitude > 1e-12f)
            {
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            }
        }

        private Vector3 Freeze(Vector3 v, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
        {
            return new Vector3((constraints & x) != 0 ? 0f : v.x, (constraints & y) != 0 ? 0f : v.y, (constraints & z) != 0 ? 0f : v.z);
        }

        /// <summary>
        /// Friction of a surface the body rests on (a sphere rolls instead): slows the sliding along it by
        /// the given speed.
        /// </summary>
        internal void Rub(Vector3 normal, float speedLoss)
        {
            var sliding = velocity - normal * Vector3.Dot(velocity, normal);
            velocity -= sliding.magnitude <= speedLoss ? sliding : sliding.normalized * speedLoss;
        }

        /// <summary>
        /// Moves the body out of a collider along the contact normal and drops the velocity into it.
        /// </summary>
        internal void PushOut(Vector3 normal, float depth)
        {
            transform.position += normal * depth;
            float into = Vector3.Dot(velocity, normal);
            if (into < 0f)
            {
                velocity -= normal * into;
            }
        }
    }

    /// <summary>
    /// A joint that holds the connected body where it was, relative to this object, once connected.
    /// </summary>
    public class Joint : Component
    {
        private Rigidbody connected;
        private Vector3 offset;

        public Rigidbody connectedBody
        {
            get { return connected; }
            set
            {
                connected = value;
                if (value != null)
                {
                    offset = transform.InverseTransformPoint(value.position);
                }
            }
        }

        /// <summary>
        /// Only the connected body's position and velocity are set; its rotation and this object's
        /// own body are left alone. A Unity joint constrains rotation as well and acts on both
        /// bodies.
        /// </summary>
        internal void Hold()
        {
            // With no connected body nothing is held. Unity differs here: a joint without a
            // connected body attaches to a fixed point in the world.
            if (connected == null)
            {
                return;
            }
            connected.position = transform.TransformPoint(offset);
            var own = GetComponent<Rigidbody>();
            connected.velocity = own != null ? own.velocity : Vector3.zero;
        }
    }

    public class FixedJoint : Joint
    {
    }

    public class ConfigurableJoint : Joint
    {
        /// <summary>
        /// These settings are stored only. Hold pins the connected body's position on all three
        /// axes whatever they say, as Locked, the only value defined here. A new ConfigurableJoint
        /// in Unity starts with all three motions Free.
        /// </summary>
        public ConfigurableJointMotion xMotion { get; set; }
        public ConfigurableJointMotion yMotion { get; set; }
        public ConfigurableJointMotion zMotion { get; set; }
    }

    public class Collision
    {
        internal Collision(Collider other, Collider self, ContactPoint contact)
        {
            collider = other;
            // Each collision reports exactly one contact point. Unity can report several contact
            // points per collision.
            contacts = new[] { contact };
            var otherBody = other.attachedRigidbody;
            var selfBody = self.attachedRigidbody;
            relativeVelocity = (selfBody != null ? selfBody.velocity : Vector3.zero) - (otherBody != null ? otherBody.velocity : Vector3.zero);
        }

        public Collider collider { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        public Vector3 relativeVelocity { get; private set; }

        public Rigidbody rigidbody
        {
            get { return collider.attachedRigidbody; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1
    }

    public enum ConfigurableJointMotion
    {
        Locked = 0
    }
}
