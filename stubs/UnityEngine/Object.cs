// Stand-in for Unity's UnityEngine.Object (Unity is not part of this program): identity, fake null once
// destroyed, Instantiate (clones a hierarchy with its components' serialized fields), Destroy at the end
// of the frame, and the object queries the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId;
        internal bool destroyed;

        public Object()
        {
            instanceId = nextInstanceId++;
            Engine.Register(this);
        }

        public virtual string name { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return (name ?? "") + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            var otherObject = other as Object;
            if (ReferenceEquals(otherObject, null) && other != null)
            {
                return false;
            }
            return this == otherObject;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                Engine.DestroyNow(obj);
            }
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, (Action<Transform>)(t => { t.position = position; t.rotation = rotation; }));
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        private static Object Instantiate(Object original, Action<Transform> place)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var sourceObject = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceObject == null)
            {
                return Cloner.CloneAsset(original);
            }
            var clone = Cloner.CloneHierarchy(sourceObject, place);
            if (original is Component)
            {
                int index = sourceObject.components.IndexOf((Component)original);
                return clone.components[index];
            }
            return clone;
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.LiveObjects().Where(o => type.IsInstanceOfType(o) && IsInScene(o)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        private static bool IsInScene(Object o)
        {
            if (o is GameObject)
            {
                return ((GameObject)o).activeInHierarchy;
            }
            if (o is Component)
            {
                return ((Component)o).gameObject.activeInHierarchy;
            }
            return true;
        }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Copies objects the way Instantiate does: the GameObject hierarchy, each component's serialized
    /// fields (public or [SerializeField], of serializable types), [Serializable] classes by value and
    /// references to objects inside the copy pointing into the copy.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldsCache = new Dictionary<Type, FieldInfo[]>();

        public static GameObject CloneHierarchy(GameObject source, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Engine.DeferWaking())
            {
                clone = CreateObjects(source, null, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    var sourceComponent = pair.Key as Component;
                    if (sourceComponent != null && !(sourceComponent is Transform))
                    {
                        CopyFields(sourceComponent, pair.Value, map);
                    }
                }
                var sourceTransform = source.transform;
                clone.transform.localPosition = sourceTransform.localPosition;
                clone.transform.localRotation = sourceTransform.localRotation;
                clone.transform.localScale = sourceTransform.localScale;
                if (place != null)
                {
                    place(clone.transform);
                }
            }
            return clone;
        }

        private static GameObject CreateObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null)
            {
                go.transform.SetParentRaw(parent);
                go.transform.localPosition = source.transform.localPosition;
                go.transform.localRotation = source.transform.localRotation;
                go.transform.localScale = source.transform.localScale;
            }
            foreach (var component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var copy = (Component)New(component.GetType());
                go.AttachRaw(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform)
            {
                CreateObjects(child.gameObject, go.transform, map);
            }
            return go;
        }

        public static Object CloneAsset(Object original)
        {
            var copy = (Object)New(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map, IsEngineField(field)));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, bool engineField)
        {
            // A null value stays null in the copy. Unity's serializer is different for a
            // serialized field of a [Serializable] class: it has no null for such a field, so
            // Unity's clone would hold a new default instance there.
            if (value == null)
            {
                return null;
            }
            var unityObject = value as Object;
            if (unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            var valueType = value.GetType();
            if (valueType.IsPrimitive || valueType.IsEnum || value is string)
            {
                return value;
            }
            if (valueType.IsArray)
            {
                var array = (Array)value;
                var elementType = valueType.GetElementType();
                var copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), elementType, map, engineField), i);
                }
                return copy;
            }
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = valueType.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(valueType);
                foreach (var item in (IList)value)
                {
                    copy.Add(CopyValue(item, elementType, map, engineField));
                }
                return copy;
            }
            bool engineType = valueType.Assembly == typeof(Object).Assembly;
            if (valueType.IsValueType && engineType)
            {
                return value;
            }
            if (engineType || (valueType.IsSerializable && !typeof(Delegate).IsAssignableFrom(valueType)))
            {
                // The copy takes the value's runtime type, so a derived instance held in a
                // base-class field keeps its derived type and fields. Unity's serializer is
                // different: it works by the field's declared type, so in Unity the clone would
                // hold only the base class.
                var copy = New(valueType);
                CopyFields(value, copy, map);
                return copy;
            }
            return engineField ? value : null;
        }

        /// <summary>
        /// Fills the serialized fields left null the way Unity's serializer does for an object placed in a
        /// scene: empty strings, arrays and lists, and new instances of [Serializable] classes.
        /// </summary>
        public static void InitializeSerializedFields(object target, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (var field in SerializedFields(target.GetType()))
            {
                var type = field.FieldType;
                if (IsEngineField(field) || field.GetValue(target) != null || typeof(Object).IsAssignableFrom(type))
                {
                    continue;
                }
                object value = null;
                if (type == typeof(string))
                {
                    value = "";
                }
                else if (type.IsArray)
                {
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(type);
                }
                else if (type.IsClass && !type.IsAbstract && (type.GetConstructor(Type.EmptyTypes) != null || type.IsSerializable))
                {
                    value = New(type);
                    InitializeSerializedFields(value, depth + 1);
                }
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsEngineField(FieldInfo field)
        {
            return field.DeclaringType.Assembly == typeof(Object).Assembly;
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (fieldsCache.TryGetValue(type, out result))
            {
                return result;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == typeof(Object).Assembly)
                    {
                        if (field.GetCustomAttribute<NotClonedAttribute>() == null)
                        {
                            list.Add(field);
                        }
                        continue;
                    }
                    bool serialized = (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null)
                        && !field.IsInitOnly && !field.IsNotSerialized;
                    if (serialized && IsSerializableType(field.FieldType))
                    {
                        list.Add(field);
                    }
                }
            }
            result = list.ToArray();
            fieldsCache[type] = result;
            return result;
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsArray)
            {
                // Nesting passes this check: an array or list whose elements are themselves rank-1
                // arrays or lists counts as serializable here, so jagged arrays and nested lists
                // are copied. Unity's serializer skips such nested containers and leaves those
                // fields out.
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || type.Assembly == typeof(Object).Assembly
                || (type.IsSerializable && !type.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(type) && !type.IsInterface);
        }
    }

    /// <summary>
    /// Marks an engine field that Instantiate leaves out of the copy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NotClonedAttribute : Attribute
    {
    }
}
