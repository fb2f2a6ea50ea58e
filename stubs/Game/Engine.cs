// Stand-in for the game engine (UnityEngine, UnityEngine.SceneManagement): a small object model with
// game objects, components, a transform tree, scenes, materials and textures, written from how the
// plugin calls it. Nothing is rendered and no time passes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> loaded = new List<Object>();

        public Object() { loaded.Add(this); }

        public virtual string name { get; set; }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return loaded.OfType<T>().Where(found => !(found is Component component)
                || component.gameObject.scene.isLoaded && (includeInactive || component.gameObject.activeInHierarchy)).ToArray();
        }

        internal static T[] FindObjectsOfTypeAll<T>() where T : Object { return loaded.OfType<T>().ToArray(); }
    }

    public class ScriptableObject : Object { }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfTypeAll<T>(); }
    }

    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        Scene owner;

        /// <summary>
        /// Unity's GameObject constructor takes component types after the name and has no parent
        /// argument. Here the second argument parents the new object, and its scene is whichever
        /// scene is active at creation.
        /// </summary>
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            owner = SceneManager.GetActiveScene();
            transform = AddComponent<Transform>();
            if (parent != null) transform.SetParent(parent.transform);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.parent == null ? owner : transform.root.gameObject.scene;

        /// <summary>
        /// Only the flag changes; unlike Unity, no OnEnable or OnDisable is called.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>
        /// Awake runs at once here even when the object or a parent is inactive. Unity waits to
        /// call Awake until the object becomes active, and this stub never calls OnEnable or Start.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.Attach(this);
            components.Add(component);
            // As the engine does, Awake runs as the component is added.
            component.GetType().GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
            return component;
        }

        public Component AddComponent(Type type)
        {
            return (Component)typeof(GameObject).GetMethod(nameof(AddComponent), Type.EmptyTypes).MakeGenericMethod(type).Invoke(this, null);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            found.AddRange(gameObject.components.OfType<T>());
            foreach (Transform child in gameObject.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T component = current.gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal void Attach(GameObject owner) { gameObject = owner; }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }

        /// <summary>
        /// Only direct children with exactly this name are matched. Unity's Find also accepts a
        /// slash-separated path to deeper children.
        /// </summary>
        public Transform Find(string childName) { return children.Find(child => child.name == childName); }

        public bool IsChildOf(Transform ancestor)
        {
            for (Transform current = this; current != null; current = current.parent)
                if (current == ancestor) return true;
            return false;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the coroutine to its end at once, nested enumerators included; yielded waits take
        /// no time.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) stack.Pop();
                else if (top.Current is IEnumerator nested) stack.Push(nested);
            }
            return new Coroutine();
        }
    }

    public sealed class Coroutine { }

    public class YieldInstruction { }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time) { }
    }

    public sealed class Animator : Behaviour { }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(string name, params string[] properties)
        {
            this.name = name;
            foreach (string property in properties) textures[property] = null;
        }

        public bool HasProperty(string property) { return textures.ContainsKey(property); }
        public Texture GetTexture(string property) { return textures.TryGetValue(property, out Texture texture) ? texture : null; }
        public void SetTexture(string property, Texture texture) { textures[property] = texture; }
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; internal set; }
        public virtual int height { get; internal set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>
        /// Reads a PNG's size from its IHDR chunk and gives the texture that size. Anything that is
        /// not a PNG is refused.
        /// </summary>
        public static bool LoadImage(Texture2D texture, byte[] data)
        {
            // Only the size is read and no pixels are decoded. Unity's LoadImage also accepts JPG
            // data, which is refused here.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(PngSignature)
                || System.Text.Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
            texture.width = BigEndian(data, 16);
            texture.height = BigEndian(data, 20);
            return true;
        }

        static int BigEndian(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal sealed class Data
        {
            internal string Name;
            internal bool Loaded = true;
        }

        internal readonly Data data;

        internal Scene(Data data) { this.data = data; }

        public string name => data.Name;
        public bool isLoaded => data != null && data.Loaded;

        public GameObject[] GetRootGameObjects()
        {
            Data self = data;
            return Object.FindObjectsOfType<Transform>(true)
                .Where(transform => transform.parent == null && transform.gameObject.scene.data == self)
                .Select(transform => transform.gameObject).ToArray();
        }
    }

    public static class SceneManager
    {
        static Scene active = new Scene(new Scene.Data { Name = "SampleSceneRelay" });

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        /// <summary>
        /// The host's scene change: the old scene is unloaded, the new one becomes active and
        /// sceneLoaded is raised.
        /// </summary>
        public static Scene LoadScene(string sceneName)
        {
            // Unlike Unity, objects of the old scene are not destroyed. They stay in the object
            // list and are hidden from FindObjectsOfType only because their scene now reports not
            // loaded. Unity's LoadScene also returns nothing and finishes on the next frame.
            active.data.Loaded = false;
            active = new Scene(new Scene.Data { Name = sceneName });
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            return active;
        }
    }
}
