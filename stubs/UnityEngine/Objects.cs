// Stand-in for the Unity engine's object model (not served by any registry): objects, GameObjects,
// components, transforms, behaviours and coroutines, with the host's call that runs a frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeFieldAttribute : System.Attribute { }

    public class Object
    {
        internal bool alive = true;
        public virtual string name { get; set; }

        // A destroyed or missing object tests false.
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && obj.alive;

        /// <summary>
        /// Takes effect at once here, where Unity waits for the end of the frame; a destroyed
        /// component also stays in its GameObject's list and GetComponent still returns it, while
        /// Unity removes it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            obj.alive = false;
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
                GameObject.scene.Remove(gameObject);
                foreach (var component in gameObject.components) component.alive = false;
                foreach (Transform child in gameObject.transform) Destroy(child.gameObject);
            }
        }

        public static GameObject Instantiate(GameObject original, Transform parent = null) => Copy(original, parent, "(Clone)");

        static GameObject Copy(GameObject original, Transform parent, string suffix = "")
        {
            var copy = new GameObject(original.name + suffix) { active = original.active };
            copy.transform.parent = parent;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform);
            return copy;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            GameObject.scene.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object { public static T CreateInstance<T>() where T : ScriptableObject, new() => new T(); }

    public class GameObject : Object
    {
        // The GameObjects of the loaded scene; prefabs and other assets are outside it.
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Calls no Awake, unlike Unity, which runs it on a component added to an active
        /// GameObject.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal object Clone() => MemberwiseClone();

        // Calls the named method, public or not, on every behaviour of this GameObject.
        public void SendMessage(string methodName)
        {
            // A missing method is skipped silently; Unity's SendMessage by default logs an error
            // when nothing receives it.
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray()) behaviour.Call(methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches direct children by name only; Unity's Find also takes paths such as a/b.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        // A copy, so that children may be destroyed while they are walked.
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step()) EngineHost.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => EngineHost.coroutines.Remove(routine);

        public static void print(object message) => Debug.Log(message);

        internal void Call(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class WaitForSeconds(float seconds)
    {
        internal float seconds = seconds;
    }

    public class Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        internal float resumeAt;

        // Runs to the next yield; false once the routine or its behaviour has ended.
        internal bool Step()
        {
            // Only a destroyed owner ends the routine; Unity also stops coroutines when the
            // owner's GameObject is deactivated.
            if (!owner || !routine.MoveNext()) return false;
            resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }
    }

    // What the host program (Unity's player) does: runs frames and keeps assets outside the scene.
    public static class EngineHost
    {
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            Time.time += seconds;
            foreach (var gameObject in GameObject.scene.ToArray())
                if (gameObject && gameObject.activeInHierarchy)
                    foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                        if (behaviour && behaviour.enabled) behaviour.Call("Update");
            foreach (var coroutine in coroutines.ToArray())
                if (Time.time >= coroutine.resumeAt && !coroutine.Step()) coroutines.Remove(coroutine);
        }

        // Takes a prefab out of the scene: it gets no frames and is not found, as an asset.
        public static GameObject Asset(GameObject prefab)
        {
            GameObject.scene.Remove(prefab);
            foreach (Transform child in prefab.transform) Asset(child.gameObject);
            return prefab;
        }
    }
}
