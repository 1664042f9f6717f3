// Stand-in for Unity's player loop (Unity is not part of this program): object bookkeeping, Awake/OnEnable/
// Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy called by name, coroutines, Invoke, Destroy at the
// end of the frame and level loading. An exception thrown by a callback is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly List<Object> liveObjects = new List<Object>();
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<GameObject> pendingWake = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private static int deferDepth;
        private static float fixedAccumulator;

        internal static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
        }

        public static void Register(Object o)
        {
            liveObjects.Add(o);
        }

        public static IEnumerable<Object> LiveObjects()
        {
            return liveObjects.Where(o => !o.destroyed).ToArray();
        }

        public static IEnumerable<GameObject> GameObjects()
        {
            return gameObjects.Where(o => !o.destroyed).ToArray();
        }

        public static void AddGameObject(GameObject go)
        {
            gameObjects.Add(go);
            if (deferDepth > 0)
            {
                pendingWake.Add(go);
            }
        }

        public static IDisposable DeferWaking()
        {
            deferDepth++;
            return new Scope(() =>
            {
                if (--deferDepth == 0)
                {
                    var toWake = pendingWake.ToList();
                    pendingWake.Clear();
                    foreach (var go in toWake)
                    {
                        Wake(go);
                    }
                }
            });
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action onDispose;

            public Scope(Action onDispose)
            {
                this.onDispose = onDispose;
            }

            public void Dispose()
            {
                onDispose();
            }
        }

        private static void Wake(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var component in go.components.ToList())
            {
                WakeComponent(component);
            }
        }

        private static void WakeComponent(Component component)
        {
            if (component.destroyed)
            {
                return;
            }
            if (!component.awoken)
            {
                component.awoken = true;
                component.EngineAwake();
                Call(component, "Awake", null);
            }
            if (component.IsEnabled && !component.enabledDelivered && component.gameObject.activeInHierarchy && !component.destroyed)
            {
                component.enabledDelivered = true;
                component.EngineEnable(true);
                Call(component, "OnEnable", null);
            }
        }

        private static void Disable(Component component)
        {
            if (component.enabledDelivered)
            {
                component.enabledDelivered = false;
                component.EngineEnable(false);
                Call(component, "OnDisable", null);
            }
        }

        public static void ComponentAdded(Component component)
        {
            if (deferDepth == 0 && component.gameObject.activeInHierarchy)
            {
                WakeComponent(component);
            }
        }

        /// <summary>
        /// The components of the object's subtree that are live (their object active in the hierarchy).
        /// </summary>
        public static List<Component> ActiveComponents(GameObject go)
        {
            var result = new List<Component>();
            CollectSubtree(go, result, true);
            return result;
        }

        private static void CollectSubtree(GameObject go, List<Component> result, bool activeOnly)
        {
            if (activeOnly && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.components);
            foreach (Transform child in go.transform)
            {
                CollectSubtree(child.gameObject, result, activeOnly);
            }
        }

        public static void ActivationChanged(GameObject go, List<Component> before)
        {
            if (deferDepth > 0)
            {
                return;
            }
            var after = ActiveComponents(go);
            foreach (var component in before.Except(after).ToList())
            {
                Disable(component);
                StopCoroutines(component as MonoBehaviour);
            }
            foreach (var component in after.Except(before).ToList())
            {
                WakeComponent(component);
            }
        }

        public static void EnabledChanged(Behaviour behaviour)
        {
            if (!behaviour.awoken || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (behaviour.enabled)
            {
                WakeComponent(behaviour);
            }
            else
            {
                Disable(behaviour);
            }
        }

        private static bool IsLive(Component component)
        {
            return !component.destroyed && component.awoken && component.IsEnabled && component.gameObject.activeInHierarchy;
        }

        public static MethodInfo FindMessage(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        .OrderBy(m => m.GetParameters().Length)
                        .FirstOrDefault();
                }
                messages[key] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls a message method by name on a MonoBehaviour; returns whether it has one.
        /// </summary>
        public static bool Call(Component component, string name, object argument)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return false;
            }
            var method = FindMessage(behaviour.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                var result = method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
                var routine = result as IEnumerator;
                if (routine != null)
                {
                    // Any message that returns an IEnumerator is started as a coroutine here,
                    // Update included. Unity reports an error for an Update written as a
                    // coroutine.
                    StartCoroutine(behaviour, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>
        /// Sends a message to every live MonoBehaviour of the object.
        /// </summary>
        public static void Message(GameObject go, string name, object argument)
        {
            foreach (var component in go.components.ToList())
            {
                if (IsLive(component))
                {
                    Call(component, name, argument);
                }
            }
        }

        private static void CallAll(string name)
        {
            foreach (var go in gameObjects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var component in go.components.ToList())
                {
                    if (component.started && IsLive(component))
                    {
                        Call(component, name, null);
                    }
                }
            }
        }

        private static void RunStarts()
        {
            foreach (var go in gameObjects.ToList())
            {
                foreach (var component in go.components.ToList())
                {
                    if (!component.started && IsLive(component))
                    {
                        component.started = true;
                        Call(component, "Start", null);
                    }
                }
            }
        }

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // The owner's object is not checked for being active. Unity refuses to start a
            // coroutine on an inactive object and logs an error.
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || coroutine.done)
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
                return;
            }
            var yielded = coroutine.routine.Current;
            var nested = yielded as IEnumerator;
            if (nested != null)
            {
                yielded = StartCoroutine(coroutine.owner, nested);
            }
            var seconds = yielded as WaitForSeconds;
            coroutine.waitingFor = seconds != null ? (object)(Time.time + seconds.seconds) : yielded;
            coroutine.frame = Time.frameCount;
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> due)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.done || !coroutines.Contains(coroutine))
                {
                    continue;
                }
                if (coroutine.owner.destroyed)
                {
                    coroutines.Remove(coroutine);
                    continue;
                }
                if (due(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        private static bool DueAfterUpdate(Coroutine coroutine)
        {
            if (coroutine.frame >= Time.frameCount)
            {
                return false;
            }
            var waiting = coroutine.waitingFor;
            if (waiting is float)
            {
                return Time.time >= (float)waiting;
            }
            if (waiting is Coroutine)
            {
                return ((Coroutine)waiting).done;
            }
            if (waiting is AsyncOperation)
            {
                return ((AsyncOperation)waiting).isDone;
            }
            return !(waiting is WaitForEndOfFrame);
        }

        public static void StopCoroutines(MonoBehaviour owner)
        {
            if (owner == null)
            {
                return;
            }
            foreach (var coroutine in coroutines.Where(c => c.owner == (object)owner).ToList())
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
            }
        }

        public static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, time = Time.time + time });
        }

        private static void RunInvokes()
        {
            foreach (var entry in invokes.ToList())
            {
                if (entry.owner.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (Time.time < entry.time || !entry.owner.gameObject.activeInHierarchy || !invokes.Contains(entry))
                {
                    continue;
                }
                invokes.Remove(entry);
                // If the behaviour has no method of that name, Call returns false and the entry is
                // dropped without a message. Unity logs an error when an invoked method can't be
                // called.
                Call(entry.owner, entry.methodName, null);
            }
        }

        public static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        public static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                var all = new List<Component>();
                CollectSubtree(go, all, false);
                foreach (var c in all)
                {
                    Disable(c);
                }
                foreach (var c in all)
                {
                    if (c.awoken)
                    {
                        Call(c, "OnDestroy", null);
                    }
                }
                go.transform.SetParentRaw(null);
                foreach (var c in all)
                {
                    c.destroyed = true;
                    c.gameObject.destroyed = true;
                    StopCoroutines(c as MonoBehaviour);
                }
            }
            else if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                Disable(component);
                if (component.awoken)
                {
                    Call(component, "OnDestroy", null);
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                StopCoroutines(component as MonoBehaviour);
            }
            obj.destroyed = true;
            liveObjects.RemoveAll(o => o.destroyed);
            gameObjects.RemoveAll(o => o.destroyed);
        }

        private static void ProcessDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToList())
            {
                if (Time.time >= entry.Value)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        /// <summary>
        /// Queues a load for the end of the frame; loads asked for in one frame happen in order.
        /// </summary>
        public static AsyncOperation Queue(AsyncOperation load)
        {
            pendingLoads.Add(load);
            return load;
        }

        public static void LoadLevel(string name, bool additive)
        {
            Action build;
            if (name == null || !levels.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered with the host.");
                return;
            }
            if (!additive)
            {
                foreach (var go in GameObjects().Where(g => g.transform.parent == null && !g.isAsset).ToList())
                {
                    DestroyNow(go);
                }
                coroutines.RemoveAll(c => c.owner.destroyed);
                Application.loadedLevelName = name;
            }
            using (DeferWaking())
            {
                build();
            }
        }

        /// <summary>
        /// Runs one frame of the given length.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // A frame counts for at most a third of a second (Unity's default maximumDeltaTime).
            Time.deltaTime = Mathf.Min(deltaTime, 0.3333333f) * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            RunStarts();
            fixedAccumulator += Time.deltaTime;
            var frameDelta = Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = frameDelta;
            }

            MouseEvents.Process();
            CallAll("Update");
            ResumeCoroutines(DueAfterUpdate);
            RunInvokes();
            foreach (var component in liveObjects.OfType<Component>().Where(c => !(c is MonoBehaviour) && IsLive(c)).ToList())
            {
                component.EngineUpdate(Time.deltaTime);
            }
            CallAll("LateUpdate");
            ResumeCoroutines(c => c.waitingFor is WaitForEndOfFrame);
            ProcessDestroyQueue();
            foreach (var load in pendingLoads.ToList())
            {
                if (load.allowSceneActivation && Time.frameCount >= load.firstFrame)
                {
                    pendingLoads.Remove(load);
                    LoadLevel(load.levelName, load.additive);
                    load.progress = 1f;
                    load.isDone = true;
                }
                else
                {
                    // A load that is still waiting reports 0.9 from the end of its first frame. In
                    // Unity, progress climbs toward 0.9 while the level is being read.
                    load.progress = 0.9f;
                }
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Destroys everything and resets the engine's state.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in GameObjects().Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            liveObjects.Clear();
            gameObjects.Clear();
            pendingWake.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            levels.Clear();
            pendingLoads.Clear();
            deferDepth = 0;
            fixedAccumulator = 0f;
        }
    }
}
