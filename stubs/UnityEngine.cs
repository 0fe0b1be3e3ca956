// Stand-in for Unity's engine: only the members the plugin, the game stand-in and the example call.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator *(Vector2 v, float f) => new(v.x * f, v.y * f);
    }

    public record struct Vector3(float x, float y, float z = 0)
    {
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
    }

    public record struct Color(float r, float g, float b, float a = 1);

    public class Object
    {
        public string name;

        internal Object Clone() => (Object)MemberwiseClone();

        public static T[] FindObjectsOfType<T>() => GameObject.All.SelectMany(g => g.components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            var todo = new List<GameObject> { original as GameObject };
            for (int i = 0; i < todo.Count; i++)
                todo.AddRange(GameObject.All.Where(g => g.transform.parent == todo[i].transform));
            var map = new Dictionary<object, object>();
            foreach (var g in todo)
            {
                var copy = (GameObject)g.Clone();
                copy.components = g.components.ConvertAll(c => (Component)(map[c] = c.Clone()));
                map[g] = copy;
                GameObject.All.Add(copy);
            }
            // References among the copied objects point at the copies, as in Unity.
            foreach (var o in map.Values)
                for (var t = o.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(o) is object v && map.TryGetValue(v, out var c))
                            f.SetValue(o, c);
            var root = (GameObject)map[todo[0]];
            root.name += "(Clone)";
            root.transform.parent = null;
            return root as T;
        }

        /// <summary>
        /// Removes only a component at once; Unity also destroys whole GameObjects and delays
        /// destruction to the frame's end.
        /// </summary>
        public static void Destroy(Object obj) => ((Component)obj).gameObject.components.Remove((Component)obj);
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new();
        internal List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas Unity gives a new GameObject a plain
            // Transform.
            AddComponent<RectTransform>();
            All.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            return All.Find(g => Matches(g.transform, parts, parts.Length - 1));
        }

        static bool Matches(Transform t, string[] parts, int i) =>
            t != null && t.gameObject.name == parts[i] && (i == 0 || Matches(t.parent, parts, i - 1));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            // Only Awake is called; Unity also calls OnEnable at once and Start before the first
            // update.
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 position;
        public Vector3 localScale = new(1, 1, 1);

        /// <summary>
        /// Both the flag and the parent are ignored for position, which stays a plain field, unlike
        /// Unity, where position is the world position derived through the parent chain.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) => this.parent = parent;
    }

    public class RectTransform : Transform { public Vector2 sizeDelta; }

    public class Sprite : Object { public Vector2 size; }

    // The stand-in's bundle is a zip archive of PNG files.
    public class AssetBundle
    {
        string _path;

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { _path = path } : null;

        public T LoadAsset<T>(string name) where T : Object
        {
            using var zip = ZipFile.OpenRead(_path);
            using var reader = new BinaryReader(zip.GetEntry(name).Open());
            var header = reader.ReadBytes(24);
            int Int(int at) => header[at] << 24 | header[at + 1] << 16 | header[at + 2] << 8 | header[at + 3];
            return new Sprite { name = name, size = new Vector2(Int(16), Int(20)) } as T;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public void SetNativeSize() => ((RectTransform)transform).sizeDelta = sprite.size;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
