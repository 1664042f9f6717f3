namespace UnityEngine {
public struct Vector2 {} public struct Vector3 {} public struct Vector4 {} public struct Quaternion {}
public struct Bounds {} public struct Rect {} public struct Ray {} public struct Plane {}
public struct Color {} public struct Color32 {} public struct Matrix4x4 {}
public class AnimationCurve {} public struct Keyframe {} public enum WrapMode {}
public static class Random {}
}
