// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): a plain
// one, with no renderer, no editor and no asset files. It holds the members that src/ calls, and
// the few that scene 0 needs, doing their work for real; StandIn.Engine runs the frames.
// Rotations are about the Y axis only, which is all that the scripts set, and a scale does not
// carry over to children.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// A destroyed object compares equal to null, as in Unity.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.destroyed;
            bool bIsNull = b is null || b.destroyed;
            // Two distinct destroyed objects compare equal here. Unity compares two non-null
            // references by instance id, so it finds them unequal.
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object o)
        {
            // Equals is plain reference equality here, so a destroyed object does not Equals null.
            // Unity's Equals uses the same test as ==.
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Clone(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// The copy keeps the original's local position and rotation under the new parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Engine.Clone(original, parent);
        }

        /// <summary>
        /// The scripts copy and destroy whole GameObjects only.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            // Only a GameObject can be passed, with no delay. Unity's Destroy takes any Object and
            // an optional delay in seconds.
            Engine.doomed.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.SceneObjects().SelectMany(o => o.components.OfType<T>()).FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal bool inScene => transform.parent is null ? !prefab : transform.parent.gameObject.inScene;

        public void SetActive(bool value)
        {
            // Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
            // behaviours when its state in the hierarchy changes.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// This object first, then its children depth first, in order.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Inactive objects, this one included, are searched here. Unity's
            // GetComponentInChildren without includeInactive returns components from active
            // objects only.
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.children.Count; i++)
            {
                found = transform.children[i].gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// A behaviour added to an object of the scene is awake at once; one on a prefab is not.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Awake runs here even on an inactive object, and no OnEnable follows. Unity defers
            // Awake until the object is active and calls OnEnable after it.
            if (inScene && component is MonoBehaviour behaviour)
            {
                Engine.Call(behaviour, "Awake", null);
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public string tag => gameObject.tag;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        /// <summary>
        /// This object first, then its parents.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(string methodName)
        {
            Engine.StartRoutine(this, methodName, null);
        }

        public void StartCoroutine(string methodName, object value)
        {
            Engine.StartRoutine(this, methodName, value);
        }

        /// <summary>
        /// Stops every coroutine of this behaviour that was started under that name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            Engine.StopRoutines(this, methodName);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Vector3 localEulerAngles;

        /// <summary>
        /// Setting the parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Vector3 worldAngles = eulerAngles;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
                position = worldPosition;
                eulerAngles = worldAngles;
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 angles = parentTransform is null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
                return new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z));
            }
            set => localEulerAngles = parentTransform is null ? value : value - parentTransform.eulerAngles;
        }

        public Quaternion rotation
        {
            get => new Quaternion { eulerAngles = eulerAngles };
            set => eulerAngles = value.eulerAngles;
        }

        /// <summary>
        /// Facing 180 degrees about Y, right is -x.
        /// </summary>
        public Vector3 right => Turn(new Vector3(1, 0, 0), eulerAngles.y);

        /// <summary>
        /// This is always world up, whatever the rotation. In Unity it also turns with the
        /// transform's X and Z angles.
        /// </summary>
        public Vector3 up => Vector3.up;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Rotate(Vector3 eulers)
        {
            localEulerAngles = localEulerAngles + eulers;
        }

        internal Vector3 TransformPoint(Vector3 local)
        {
            return position + Turn(local, eulerAngles.y);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            return Turn(world - position, -eulerAngles.y);
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            double a = degrees * Math.PI / 180;
            float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            return new Vector3(v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
        }

        static float Wrap(float degrees)
        {
            return (degrees % 360 + 360) % 360;
        }
    }

    public struct Quaternion
    {
        // Holds the angles about each axis; the scripts only turn about Y.
        public Vector3 eulerAngles;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 right => new Vector2(1, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : default;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // Equal when closer than 1e-5, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();

        /// <summary>
        /// Moves at most maxDistanceDelta towards the target and never past it.
        /// </summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            return distance <= maxDistanceDelta || distance == 0 ? target : current + toTarget / distance * maxDistanceDelta;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble stays below 1, so maxInclusive itself is never returned here. Unity's
            // float Range can return either end.
            return minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum KeyCode { Escape, R }

    public static class Input
    {
        /// <summary>
        /// True only in the frame in which the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only the flag is set, and the process goes on. Unity's Quit ends the player.
            Engine.QuitRequested = true;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        // No state machine consumes a trigger here: it stays set, and GetBool reads it.
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;

        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
    }

    /// <summary>
    /// A blank placeholder: no art, only a name.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        public bool flipX;
    }

    public class LineRenderer : Behaviour
    {
        public Color startColor, endColor;
        /// <summary>
        /// There are always two points, and positionCount cannot be set. In Unity positionCount is
        /// settable and the point array resizes with it.
        /// </summary>
        readonly Vector3[] positions = new Vector3[2];

        public int positionCount => positions.Length;

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Replaces every scene object by a fresh build of that scene at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.sceneToLoad = sceneBuildIndex;
        }
    }
}
