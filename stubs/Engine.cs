// Stand-in for the Unity player's loop, for the host (example/, tests); not Unity API. It runs the
// frames at 60 a second with fixed steps of Time.fixedDeltaTime, sends the MonoBehaviour messages,
// runs the coroutines, loads the scenes that its builders make, copies objects for Instantiate and
// holds the keys pressed this frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60;

        /// <summary>
        /// The builders of the scenes, by build index, for SceneManager.LoadScene.
        /// </summary>
        public static readonly List<Action> Scenes = new List<Action>();

        public static bool QuitRequested { get; set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static int sceneToLoad = -1;

        static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static long frames, steps;

        class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public float resumeAt;
            public bool over;
        }

        /// <summary>
        /// A GameObject that is not in the scene: its scripts don't run and FindObjectOfType
        /// doesn't find it, while its clones are in the scene.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        /// <summary>
        /// The key goes down in the next frame.
        /// </summary>
        public static void KeyDown(KeyCode key)
        {
            keysNext.Add(key);
        }

        /// <summary>
        /// The active objects of the scene, in the order they were made.
        /// </summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(o => !o.destroyed && o.inScene && o.activeInHierarchy);
        }

        /// <summary>
        /// Replaces every object by a fresh build of the scene, at once.
        /// </summary>
        public static void LoadScene(int index)
        {
            sceneToLoad = -1;
            foreach (GameObject o in objects)
            {
                Forget(o);
            }
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            Physics2D.ClearContacts();
            Scenes[index]();
        }

        /// <summary>
        /// One frame: the fixed steps that are due (FixedUpdate, then physics), Update, the
        /// coroutines, then the objects destroyed this frame and a scene load.
        /// </summary>
        public static void Frame()
        {
            keysDown = keysNext;
            keysNext = new HashSet<KeyCode>();
            frames++;
            Time.time = frames * FrameTime;
            while (steps * Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                steps++;
                StartPending();
                Broadcast("FixedUpdate");
                Physics2D.Step();
            }
            StartPending();
            Broadcast("Update");
            foreach (Routine routine in routines.ToList())
            {
                if (routine.owner.destroyed)
                {
                    routine.over = true;
                }
                if (!routine.over && Time.time >= routine.resumeAt - 1e-4f)
                {
                    Resume(routine);
                }
            }
            routines.RemoveAll(r => r.over);
            foreach (GameObject o in doomed.ToList())
            {
                Destroy(o);
            }
            doomed.Clear();
            if (sceneToLoad >= 0)
            {
                LoadScene(sceneToLoad);
            }
        }

        /// <summary>
        /// Calls the named method of the behaviour, whatever its access, if it has one. An
        /// exception in a script is reported and the game goes on, as in Unity.
        /// </summary>
        internal static object Call(MonoBehaviour behaviour, string name, object argument)
        {
            (Type, string) key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                return method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Runs the named IEnumerator method up to its first yield at once.
        /// </summary>
        internal static void StartRoutine(MonoBehaviour owner, string name, object argument)
        {
            if (Call(owner, name, argument) is IEnumerator body)
            {
                Routine routine = new Routine { owner = owner, name = name, body = body };
                routines.Add(routine);
                Resume(routine);
            }
        }

        internal static void StopRoutines(MonoBehaviour owner, string name)
        {
            foreach (Routine routine in routines.Where(r => r.owner == owner && r.name == name))
            {
                routine.over = true;
            }
        }

        /// <summary>
        /// Copies the whole object tree: each component field by field, references that point
        /// inside the original tree re-pointed at the copies, the rest kept.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<UnityEngine.Object, UnityEngine.Object> copies = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            GameObject copy = CopyTree(original, parent, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<UnityEngine.Object, UnityEngine.Object> pair in copies)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, (Component)pair.Value, copies);
                }
            }
            foreach (MonoBehaviour behaviour in copies.Values.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.gameObject.inScene)
                {
                    Call(behaviour, "Awake", null);
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<UnityEngine.Object, UnityEngine.Object> copies)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component twin = (Component)Activator.CreateInstance(component.GetType());
                twin.gameObject = copy;
                copy.components.Add(twin);
                copies[component] = twin;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        /// <summary>
        /// Copies the fields below Component (the engine's own bookkeeping stays): values, strings,
        /// engine objects and arrays of them. Other references keep the copy's own.
        /// </summary>
        static void CopyFields(Component source, Component copy, Dictionary<UnityEngine.Object, UnityEngine.Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(source);
                    if (value is Array array)
                    {
                        Array twin = (Array)array.Clone();
                        for (int i = 0; i < twin.Length; i++)
                        {
                            twin.SetValue(Repoint(twin.GetValue(i), copies), i);
                        }
                        field.SetValue(copy, twin);
                    }
                    else if (value is null || value is UnityEngine.Object || value is string || value.GetType().IsValueType)
                    {
                        field.SetValue(copy, Repoint(value, copies));
                    }
                }
            }
        }

        static object Repoint(object value, Dictionary<UnityEngine.Object, UnityEngine.Object> copies)
        {
            return value is UnityEngine.Object o && copies.TryGetValue(o, out UnityEngine.Object copy) ? copy : value;
        }

        static void Resume(Routine routine)
        {
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            routine.over = !more;
            routine.resumeAt = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        /// <summary>
        /// Start, once, for each enabled behaviour of an active scene object, before its first
        /// FixedUpdate or Update; behaviours made by a Start are started in the same pass.
        /// </summary>
        static void StartPending()
        {
            List<MonoBehaviour> pending;
            while ((pending = Behaviours().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in pending)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start", null);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started).ToList())
            {
                if (!behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, message, null);
                }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return SceneObjects().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled);
        }

        static void Destroy(GameObject o)
        {
            foreach (Transform child in o.transform.children.ToList())
            {
                Destroy(child.gameObject);
            }
            o.transform.parent?.children.Remove(o.transform);
            Forget(o);
            objects.Remove(o);
        }

        static void Forget(GameObject o)
        {
            o.destroyed = true;
            foreach (Component component in o.components)
            {
                component.destroyed = true;
            }
        }
    }
}
