// Stand-in for the game engine's runtime: object lifecycle, frame loop, coroutines and scenes.
// EngineHost is the host side that a start program or a test drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string name;
        internal Action build;
        internal bool loaded = true, built, single, unloadRequested;
    }

    internal static class Engine
    {
        internal const float FrameTime = 0.02f;

        internal static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        static readonly List<SceneData> pendingBuilds = new List<SceneData>(), pendingUnloads = new List<SceneData>();
        internal static SceneData activeScene, buildingScene;
        internal static bool prefabMode;
        static int suspended;
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static float realTime;
        static float fixedAccumulator;
        static int frameCount;

        internal static SceneData SceneForNewObjects => buildingScene ?? activeScene;

        internal static void Reset()
        {
            buildScenes.Clear(); loadedScenes.Clear(); pendingBuilds.Clear(); pendingUnloads.Clear();
            activeScene = buildingScene = null;
            prefabMode = false; suspended = 0;
            prefabs.Clear(); objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            realTime = fixedAccumulator = 0; frameCount = 0;
        }

        // ---- messages ----

        internal static void Send(Component target, string message, object argument = null)
        {
            var type = target.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, argument == null ? null : new[] { argument }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
        }

        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m && m.awoken && !m.destroyed) Send(m, message, argument);
        }

        // ---- lifecycle ----

        internal static void Wake(Behaviour b)
        {
            if (suspended > 0 || b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && !b.destroyed && b.go.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        // The whole tree is gathered first, so an object moved out by an Awake still wakes.
        internal static void Activate(GameObject go)
        {
            if (suspended > 0 || !go.activeInHierarchy) return;
            foreach (var o in Tree(go).ToArray())
                foreach (var c in o.components.ToArray())
                    if (c is Behaviour b) Wake(b);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
            => go.activeSelfFlag ? new[] { go }.Concat(go.transform.children.SelectMany(child => Tree(child.go))) : Enumerable.Empty<GameObject>();

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is Behaviour b)) continue;
                if (b.onEnableCalled)
                {
                    b.onEnableCalled = false;
                    Send(b, "OnDisable");
                }
                StopCoroutines(b);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.go.activeSelfFlag) Deactivate(child.go);
        }

        static void Call(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.onEnableCalled && !b.destroyed) Send(b, message);
        }

        // Start runs once, before the object's first Update.
        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in behaviours.ToArray())
                    if (!b.started && b.onEnableCalled && !b.destroyed)
                    {
                        b.started = any = true;
                        Send(b, "Start");
                    }
            }
        }

        // ---- frame ----

        internal static void Frame()
        {
            ProcessScenes();
            frameCount++;
            // Each frame adds exactly FrameTime (0.02 s) to real time, so Time.deltaTime is always
            // 0.02 times Time.timeScale. The engine instead measures how long each frame really
            // took. WaitForSecondsRealtime and the audio timing therefore count frames, not
            // wall-clock time.
            realTime += FrameTime;
            float delta = FrameTime * Time.timeScale;
            Time.deltaTime = delta;
            Time.time += delta;
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += delta;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Call("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = delta;
            RunStarts();
            Call("Update");
            StepCoroutines();
            RunStarts();
            Call("LateUpdate");
            while (destroyQueue.Count > 0)
            {
                var queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in queued) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        // Runs the routine to its next yield; null waits a frame, WaitForSeconds waits scaled time,
        // WaitForSecondsRealtime the frames' real time whatever the time scale.
        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
            if (!more || c.stopped)
            {
                c.stopped = true;
                coroutines.Remove(c);
                return;
            }
            // Any other yielded value resumes after the next frame's Update, as null does. That
            // includes a nested Coroutine, an IEnumerator, WaitForEndOfFrame and
            // WaitForFixedUpdate. The engine would wait for a nested coroutine to finish, and
            // would resume the other two at their own points in the frame.
            c.resumeAt = c.routine.Current switch
            {
                WaitForSeconds wait => Time.time + wait.seconds,
                WaitForSecondsRealtime wait => realTime + wait.seconds,
                _ => float.NegativeInfinity
            };
            c.lastFrame = frameCount;
        }

        static void StepCoroutines()
        {
            foreach (var c in coroutines.ToArray())
                if (!c.stopped && c.lastFrame < frameCount && (c.routine.Current is WaitForSecondsRealtime ? realTime : Time.time) >= c.resumeAt) Advance(c);
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray())
            {
                c.stopped = true;
                coroutines.Remove(c);
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj is null || obj.destroyed) return;
            if (immediate) DestroyNow(obj);
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.onEnableCalled)
                    {
                        b.onEnableCalled = false;
                        Send(b, "OnDisable");
                    }
                    StopCoroutines(b);
                    if (b.awoken) Send(b, "OnDestroy");
                }
                // A Transform is removed here like any other component. The engine refuses to
                // destroy a Transform and logs an error instead.
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.go);
            foreach (var c in go.components)
            {
                if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- find and clone ----

        // Live, active objects in loaded scenes; never prefabs.
        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) yield return go;
                else foreach (var c in go.components.ToArray())
                        if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suspended++;
            try
            {
                copy = CloneTree(source, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                        Serialization.Copy(from, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { suspended--; }
            Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag,
                layer = source.layer,
                activeSelfFlag = source.activeSelfFlag,
            };
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = copy.AddComponent(c.GetType());
            foreach (var child in source.transform.children)
                CloneTree(child.go, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // ---- scenes ----

        internal static void LoadScene(int index, bool single)
        {
            if (index < 0 || index >= buildScenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not in the build settings");
                return;
            }
            var scene = new SceneData { name = buildScenes[index].name, build = buildScenes[index].build, single = single };
            loadedScenes.Add(scene);
            pendingBuilds.Add(scene);
        }

        internal static void LoadScene(string name, bool single)
        {
            int index = buildScenes.FindIndex(s => s.name == name);
            if (index < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            else LoadScene(index, single);
        }

        internal static void UnloadScene(SceneData scene)
        {
            if (scene == null || !scene.loaded || scene.unloadRequested) return;
            scene.unloadRequested = true;
            pendingUnloads.Add(scene);
        }

        // At the start of a frame: unloads, then builds; loads asked for during a build are built in the same step.
        static void ProcessScenes()
        {
            foreach (var scene in pendingUnloads.ToArray()) RemoveScene(scene);
            pendingUnloads.Clear();
            while (pendingBuilds.Count > 0)
            {
                var scene = pendingBuilds[0];
                pendingBuilds.RemoveAt(0);
                if (!scene.loaded) continue;
                if (scene.single)
                {
                    foreach (var other in loadedScenes.ToArray())
                        if (other != scene && !pendingBuilds.Contains(other)) RemoveScene(other);
                    activeScene = scene;
                }
                Build(scene);
            }
        }

        static void RemoveScene(SceneData scene)
        {
            foreach (var root in objects.Where(o => o.transform.parentTransform is null && o.ownScene == scene).ToArray())
            {
                if (root.activeInHierarchy) Deactivate(root);
                DestroyTree(root);
            }
            scene.loaded = scene.built = false;
            loadedScenes.Remove(scene);
            pendingBuilds.Remove(scene);
            if (activeScene == scene) activeScene = loadedScenes.FirstOrDefault();
        }

        static void Build(SceneData scene)
        {
            var previous = buildingScene;
            buildingScene = scene;
            suspended++;
            try { scene.build(); }
            finally { suspended--; }
            scene.built = true;
            if (activeScene == null) activeScene = scene;
            foreach (var root in objects.Where(o => o.transform.parentTransform is null && o.ownScene == scene).ToArray())
                Activate(root);
            buildingScene = previous;
        }

        internal static GameObject BuildPrefab(string path, Func<GameObject> build)
        {
            prefabMode = true;
            suspended++;
            try { return prefabs[path] = build(); }
            finally
            {
                suspended--;
                prefabMode = false;
            }
        }
    }

    /// <summary>
    /// The host side of the stand-in: what the engine's editor and player do around the scripts.
    /// </summary>
    public static class EngineHost
    {
        public const float FrameTime = Engine.FrameTime;
        public static event Action<string> Logged;
        public static event Action<AudioSource> Played;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Forgets every scene, object, prefab, asset, key and setting; save data goes to the named file, or only to memory.</summary>
        public static void Reset(string playerPrefsFile = null)
        {
            Engine.Reset();
            Resources.cache.Clear();
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Open(playerPrefsFile);
            Time.timeScale = 1; Time.time = 0; Time.deltaTime = 0; Time.fixedDeltaTime = Engine.FrameTime;
            QualitySettings.level = 0;
            RenderSettings.skybox = new Material();
            EventSystems.EventSystem.current = null;
            QuitRequested = false;
            Logged = null;
            Played = null;
        }

        /// <summary>Adds a scene to the build, in build order.</summary>
        public static void RegisterScene(string name, Action build) => Engine.buildScenes.Add((name, build));

        /// <summary>Builds an object tree outside every scene and registers it as a prefab under a resource path.</summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build) => Engine.BuildPrefab(path, build);

        public static void DefineAxis(string name, KeyCode negative, KeyCode positive, KeyCode altNegative = KeyCode.None, KeyCode altPositive = KeyCode.None)
            => Input.axes[name] = (new[] { negative, altNegative }, new[] { positive, altPositive });

        /// <summary>The key goes down in the next frame and up in the one after.</summary>
        public static void Press(KeyCode key) => Input.Queue(key, true, true);
        public static void Hold(KeyCode key) => Input.Queue(key, true, false);
        public static void Release(KeyCode key) => Input.Queue(key, false, false);

        public static void Frame() => Engine.Frame();

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += Engine.FrameTime) Engine.Frame();
        }

        /// <summary>Sets a serialized field by name, as the engine's deserializer does (private ones too).</summary>
        public static void Set(object target, string field, object value)
        {
            var info = Serialization.Field(target.GetType(), field);
            if (value != null && info.FieldType.IsPrimitive && value.GetType() != info.FieldType) value = Convert.ChangeType(value, info.FieldType);
            info.SetValue(target, value);
        }

        internal static void Log(string line)
        {
            if (Logged == null) Console.WriteLine(line);
            else Logged(line);
        }

        internal static void OnPlayed(AudioSource source) => Played?.Invoke(source);
    }
}
