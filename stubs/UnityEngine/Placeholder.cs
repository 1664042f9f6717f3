using System;
namespace UnityEngine {
public class Object { public static implicit operator bool(Object o){return o!=null;} }
public class Component : Object {}
public class Behaviour : Component {}
public class MonoBehaviour : Behaviour {}
public class GameObject : Object {}
public class Transform : Component {}
public class Animation : Behaviour {}
public class AnimationState {}
public class AnimationClip : Object {}
public struct LayerMask {}
public class Material : Object {}
public class Collider : Component {}
public class BoxCollider : Collider {}
public class SphereCollider : Collider {}
public class CapsuleCollider : Collider {}
public class MeshCollider : Collider {}
public class Rigidbody : Component {}
public class Camera : Behaviour {}
public class TextMesh : Component {}
public enum KeyCode {} public enum ForceMode {} public enum CursorMode {} public enum RigidbodyConstraints {}
public class Renderer : Component {} public class MeshRenderer : Renderer {} public class LineRenderer : Renderer {} public class TrailRenderer : Renderer {}
public class ParticleSystem : Component {}
public class Collision {}
public struct RaycastHit {} public struct Resolution {} public struct ContactPoint {}
public class Mesh : Object {} public class MeshFilter : Component {}
public class SerializeField : Attribute {} public class HideInInspector : Attribute {} public class RequireComponent : Attribute {public RequireComponent(Type t){}} 
public class AddComponentMenu : Attribute {public AddComponentMenu(string s){}} public class ExecuteInEditMode : Attribute {}
public class TextAsset : Object {} public class Projector : Behaviour {} public class AudioClip : Object {} public class AudioSource : Behaviour {} public class AudioListener : Behaviour {}
public class AsyncOperation {} public class GUISkin : Object {} public class Light : Behaviour {} public class MovieTexture : Texture {} public class Texture : Object {} public class Texture2D : Texture {} public class Shader : Object {}
}
namespace UnityEngine.UI { public class Text : Component {} public class ScrollRect : Component {} public class Scrollbar : Component {} }
namespace UnityEngine.EventSystems { class P {} }
