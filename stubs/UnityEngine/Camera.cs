// Stand-in for Unity's Camera, GeometryUtility and the OnMouse* messages (Unity is not part of this
// program): a simple perspective (or orthographic) projection of the camera's transform over the screen,
// and mouse messages from a ray through Input.mousePosition.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float? aspectValue;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;

        public float aspect
        {
            get { return aspectValue ?? (float)Screen.width / Screen.height; }
            set { aspectValue = value; }
        }

        /// <summary>
        /// This is always the full screen width in this stub, unlike Unity, where a camera's
        /// viewport rect can make it smaller. The same holds for pixelHeight and for the
        /// screen-point conversions that divide or multiply by these two values.
        /// </summary>
        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras
        {
            get { return Engine.LiveObjects().OfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); }
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                var local = new Vector3((position.x * 2f - 1f) * orthographicSize * aspect, (position.y * 2f - 1f) * orthographicSize, nearClipPlane);
                return new Ray(transform.position + transform.rotation * local, transform.forward);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var direction = new Vector3((position.x * 2f - 1f) * tan * aspect, (position.y * 2f - 1f) * tan, 1f);
            return new Ray(transform.position + transform.rotation * (direction * nearClipPlane), transform.rotation * direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic)
            {
                return new Vector3(local.x / (orthographicSize * aspect) * 0.5f + 0.5f, local.y / orthographicSize * 0.5f + 0.5f, local.z);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(local.x / (z * tan * aspect) * 0.5f + 0.5f, local.y / (z * tan) * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var ray = ViewportPointToRay(position);
            if (orthographic)
            {
                return ray.origin + ray.direction * (position.z - nearClipPlane);
            }
            var direction = Quaternion.Inverse(transform.rotation) * ray.direction;
            return transform.position + ray.direction * (position.z / direction.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }
    }

    public static class GeometryUtility
    {
        /// <summary>
        /// The six planes of the camera's view volume (left, right, bottom, top, near, far), normals inwards.
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 Corner(float x, float y, float z)
            {
                return camera.ViewportToWorldPoint(new Vector3(x, y, z));
            }
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            var nbl = Corner(0, 0, n);
            var nbr = Corner(1, 0, n);
            var ntl = Corner(0, 1, n);
            var ntr = Corner(1, 1, n);
            var fbl = Corner(0, 0, f);
            var fbr = Corner(1, 0, f);
            var ftl = Corner(0, 1, f);
            var ftr = Corner(1, 1, f);
            return new[]
            {
                new Plane(nbl, ftl, fbl),
                new Plane(nbr, ftr, ntr),
                new Plane(nbl, fbr, nbr),
                new Plane(ntl, ftr, ftl),
                new Plane(nbl, ntr, ntl),
                new Plane(fbl, ftr, fbr)
            };
        }

    }

    /// <summary>
    /// Raises OnMouseEnter/Over/Exit/Down/Up on the object whose collider is first under the
    /// mouse, cameras of higher depth first.
    /// </summary>
    internal static class MouseEvents
    {
        private static GameObject hovered;
        private static GameObject pressed;

        internal static void Process()
        {
            GameObject hit = null;
            foreach (var camera in Camera.allCameras.OrderByDescending(c => c.depth))
            {
                RaycastHit info;
                if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out info, camera.farClipPlane, camera.cullingMask & Physics.DefaultRaycastLayers))
                {
                    hit = info.collider.gameObject;
                    break;
                }
            }
            if (hovered != null && hovered != hit)
            {
                Engine.Message(hovered, "OnMouseExit", null);
            }
            if (hit != null && hit != hovered)
            {
                Engine.Message(hit, "OnMouseEnter", null);
            }
            hovered = hit;
            if (hovered != null)
            {
                Engine.Message(hovered, "OnMouseOver", null);
            }
            if (Input.GetMouseButtonDown(0) && hovered != null)
            {
                pressed = hovered;
                Engine.Message(pressed, "OnMouseDown", null);
            }
            // OnMouseDrag and OnMouseUpAsButton are never raised in this stub, unlike Unity, which
            // also sends both to the object the press began on.
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                var released = pressed;
                pressed = null;
                Engine.Message(released, "OnMouseUp", null);
            }
        }
    }
}
